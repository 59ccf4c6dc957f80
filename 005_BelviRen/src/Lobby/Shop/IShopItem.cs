/*
 * Has no access modifier, so it is internal. It raises OnPurchase with a string, an int and a
 * Currency.
 */
using System;
using BelviRen.Common.Lobby.Shop.Enums;

namespace BelviRen.Lobby.Shop
{
    interface IShopItem
    {
        event Action<string, int, Currency> OnPurchase;
    }
}
