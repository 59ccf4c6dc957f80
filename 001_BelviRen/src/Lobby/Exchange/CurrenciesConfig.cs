/*
 * Holds economy values and selects purchase packages. The Get*Package methods return the first
 * entry whose count (Gem.Count, or element 0 of an int row) reaches the request, falling back to
 * the last entry. The cost methods index by restore count, clamped to the last entry.
 */
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Lobby.Exchange {
    internal class CurrenciesConfig {
        public struct Gem {
            public int Count;
            public float Price;
            public int Sale;
            public bool BestBuy;
            public string Product;
        }

        public int GasStationMaxSelectedItems;
        public int MaxLives;
        public int LiveReplenishTime;
        public int QuickStart;
        public int DoubleScore;
        public int BoosterTime;
        public int[][] Lives;
        public int[][] Coins;
        public Gem[] Gems;
        public int[] SaveRaceCost;
        public int[] GasStationCost;

        /// <summary>
        /// The first match is the smallest sufficient package only when entries are in ascending
        /// order; with counts 10, 50 and 100, a request for 60 returns the 100 entry and a request
        /// for 200 falls back to it too.
        /// </summary>
        public Gem GetGemsPackage(int gemsCount) {
            for (int i = 0; i < Gems.Length; i++) {
                if (Gems[i].Count >= gemsCount) {
                    return Gems[i];
                }
            }
            // An empty array makes this index -1 and throws.
            return Gems[Gems.Length - 1];
        }

        public int[] GetCoinsPackage(int coinsCount) {
            for (int i = 0; i < Coins.Length; i++) {
                if (Coins[i][0] >= coinsCount) {
                    return Coins[i];
                }
            }
            return Coins[Coins.Length - 1];
        }

        public int[] GetLivesPackage(int livesCount) {
            for (int i = 0; i < Lives.Length; i++) {
                if (Lives[i][0] >= livesCount) {
                    return Lives[i];
                }
            }
            return Lives[Lives.Length - 1];
        }

        public int GetSaveRaceCost(int restoresCount) {
            // Counts at or beyond the end use the last price; with costs [5, 10, 20], restore 7
            // gives index 2, so the cost is 20.
            if (restoresCount >= (SaveRaceCost.Length - 1)) {
                restoresCount = SaveRaceCost.Length - 1;
            }
            return SaveRaceCost[restoresCount];
        }

        public int GetGasStationCost(int restoresCount) {
            if (restoresCount >= (GasStationCost.Length - 1)) {
                restoresCount = GasStationCost.Length - 1;
            }
            return GasStationCost[restoresCount];
        }
    }
}
