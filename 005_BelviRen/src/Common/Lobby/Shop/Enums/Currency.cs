/*
 * Currency kinds. None comes first, so an unset Currency value equals None.
 */
namespace BelviRen.Common.Lobby.Shop.Enums
{
    public enum Currency
    {
        None,
        Coins,
        Gems,
        Lives
    }
}
