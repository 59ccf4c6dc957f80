/*
 * Shop event: shop id, category, item, amount and currency, plus player level, lives, balances and
 * an optional vehicle type.
 */
namespace BelviRen.Social.Analytics.Models
{
    internal class ShopEventModel : ClientEventModel
    {
        public string ShopId;
        public string ShopCategory;
        public string ShopItem;
        public int ShopAmount;
        public string ShopCurrency;
        public int UserLevel;
        public int Lives;
        public int CoinsBalance;
        public int DiamondBalance;
        public int? VehicleType;
    }
}
