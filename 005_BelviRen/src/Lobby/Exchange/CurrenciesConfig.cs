/*
 * Holds pricing fields for currencies, lives, continues and boosters. Its lookups choose a package
 * by amount, or a price by retry count.
 */
using Newtonsoft.Json;

namespace BelviRen.Lobby.Exchange
{
    public class CurrenciesConfig
    {
        public struct ProductPackage
        {
            public int Count;
            public float Price;
            public int Sale;
            public bool BestBuy;
            public string Product;
        }

        public class ContinuePrice
        {
            public int Gems;
            public int Coins;
        }

        public class GasStationBoosterPrice
        {
            public int[] Gems;
            public int[] Coins;
        }

        public int GasStationMaxSelectedItems;
        public int MaxLives;
        public int LiveReplenishTime;
        public int QuickStart;
        public int DoubleScore;
        public int BoosterTime;
        public int[][] Lives;
        public int[][] Coins;
        public ProductPackage[] Gems;
        public ContinuePrice[] ContinueCost;
        public GasStationBoosterPrice[] GasStationBoosterCost;

        /// <summary>
        /// Returns the first package whose Count reaches the request, or the last package if none
        /// does. With counts 50, 120, 300, a request of 100 gives 120 and 500 gives 300. It finds
        /// the smallest fit only when the packages are in ascending Count order.
        /// </summary>
        public ProductPackage GetGemsPackage(int gemsCount)
        {
            for (var index = 0; index < Gems.Length; index++)
            {
                if (Gems[index].Count >= gemsCount)
                    return Gems[index];
            }
            return Gems[Gems.Length - 1];
        }

        public int[] GetCoinsPackage(int coinsCount)
        {
            for (var index = 0; index < Coins.Length; index++)
            {
                // Element 0 of each row is the amount compared, using the same first-fit rule as
                // GetGemsPackage.
                if (Coins[index][0] >= coinsCount)
                    return Coins[index];
            }
            return Coins[Coins.Length - 1];
        }

        public int[] GetLivesPackage(int livesCount)
        {
            for (var index = 0; index < Lives.Length; index++)
            {
                if (Lives[index][0] >= livesCount)
                    return Lives[index];
            }
            return Lives[Lives.Length - 1];
        }

        /// <summary>
        /// Counts past the end reuse the last price: with three entries, a count of 5 gives index
        /// 2.
        /// </summary>
        public ContinuePrice GetContinueCost(int restoresCount)
        {
            if (restoresCount >= ContinueCost.Length - 1)
                restoresCount = ContinueCost.Length - 1;

            return ContinueCost[restoresCount];
        }

        public GasStationBoosterPrice GetGasStationBoosterCost(int restoresCount)
        {
            // Uses the same clamping as GetContinueCost.
            if (restoresCount >= GasStationBoosterCost.Length - 1)
                restoresCount = GasStationBoosterCost.Length - 1;

            return GasStationBoosterCost[restoresCount];
        }
    }
}
