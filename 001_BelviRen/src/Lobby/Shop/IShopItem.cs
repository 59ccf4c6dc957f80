/*
 * Raises OnPurchase with a string, an int and the Currency of a purchase.
 */
using System;

namespace BelviRen.Lobby.Shop
{
    internal interface IShopItem
    {
        event Action<string, int, Currency> OnPurchase;
    }
}
