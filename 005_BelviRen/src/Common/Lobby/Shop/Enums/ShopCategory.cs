/*
 * Shop item categories. None comes first, so it is the default value 0.
 */
namespace BelviRen.Common.Lobby.Shop.Enums
{
    public enum ShopCategory
    {
        None,
        Booster,
        Car,
        SkipChallenge,
        Race
    }
}
