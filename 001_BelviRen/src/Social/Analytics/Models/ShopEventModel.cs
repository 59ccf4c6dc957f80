/*
 * Payload of ShopEvent; VehicleType is nullable because ShopEvent sends it only for car purchases.
 */
namespace BelviRen.Social.Analytics.Models
{
	class ShopEventModel : BaseClientEventModel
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
