/*
 * Serialized payload of BonusEvent: bonus id, category, type, amount and price, friend and ranking
 * data, and the player's balances and level.
 */
namespace BelviRen.Social.Analytics.Models
{
	class BonusEventModel : BaseClientEventModel
	{
		public int UserLevel;
		public int liveBalance;
		public int coinsBalance;
		public int gemsBalance;
		public string BonusId;
		public string bonusCategory;
		public string bonusType;
		public int bonusAmount;
		public int bonusPrice;
		public string passedFriends;
		public string ranking;
	}
}
