/*
 * Bonus event fields added to the client event base: player level and balances, plus bonus id,
 * category, type, amount, price, friends and ranking.
 */
namespace BelviRen.Social.Analytics.Models
{
    internal class BonusEventModel : ClientEventModel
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
