/*
 * Holds mutable data for one gas station offer: the prices, the state name and the free count
 * passed in, plus Selected, BoughtForCurrency, StartOffset and AnimFinished, which the item view
 * updates as the offer is bought and animated.
 */
using Pulse;
using BelviRen.Common.Portable.Play.Hud;
using BelviRen.Common.MVC;

namespace BelviRen.Play.Hud.GasStation
{
    public class GasStationModel : IconModelBase
    {
        public int PriceGems;

        public int PriceCoins;

        public string State;

        public int FreeCount;

        public bool Selected;

        public GasStationScreenBase.BoostersCurrency BoughtForCurrency;

        public Vector2D StartOffset = Vector2D.Zero;

        /// <summary>
        /// Starts as true so that the first tap on the item is accepted.
        /// </summary>
        public bool AnimFinished = true;

        public GasStationModel(int priceGems, int priceCoins, string state, int freeCount) : base(string.Empty)
        {
            PriceGems = priceGems;
            PriceCoins = priceCoins;
            State = state;
            FreeCount = freeCount;
            BoughtForCurrency = GasStationScreenBase.BoostersCurrency.None;

        }
    }
}
