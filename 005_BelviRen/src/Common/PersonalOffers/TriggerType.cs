/*
 * Trigger kinds with explicit values 0 to 7, so each number stays fixed if the members are
 * reordered. Unknown is 7, not 0, so the default value is OnOpenMainScreen.
 */
using BelviRen.Network.Utils;
using BelviRen.Common.PersonalOffers;

namespace BelviRen.Common.PersonalOffers
{
    public enum TriggerType
    {
        OnOpenMainScreen = 0,
        OnClosePaymentPage = 1,
        OnNotEnoughGems = 2,
        OnNotEnoughCoins = 3,
        OnNotEnoughLives = 4,
        OnOpenShopScreen = 5,
        NewCarOpenning = 6,
        Unknown = 7,
    }
}
