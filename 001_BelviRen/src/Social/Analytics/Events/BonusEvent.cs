/*
 * Records a bonus grant as a "bonusEvent". The constructor keeps the bonus details. GetModel reads
 * coins, gems, lives and level from the user's profile at the moment it is called. In
 * ClientEventsTracker that happens when the event is tracked, not when it was built.
 */
namespace BelviRen.Social.Analytics.Events
{
	using BelviRen.Social.Analytics.Models;
	using BelviRen.Social.Services;

	public class BonusEvent : BaseClientEvent
	{
		public enum Type
		{
			Lifes,
			Coins,
			Gems,
			Continue,
			BoosterTime,
			DoubleScore,
			QuickStart,
			Null,
		}

		public enum Category
		{
			Daily,
			Challenge,
			FbConnect,
			SpinToWin,
			WeeklyChallenge,
			ScoreBoard,
			Achivement,
			Gift,
			ChartboostAds,
		}

		private readonly string _bonusId;
		private readonly Category _bonusCategory;
		private readonly string _bonusType;
		private readonly int _bonusAmount;
		private readonly int _bonusPrice;
		
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly string _passedFriends;
		private readonly string _rank;

		public BonusEvent(IUserInfoHolder userInfoHolder, string bonusId, Category category, string item, int amount, int currencyAmount, string passedFriends, string rank)
			: base("bonusEvent")
		{
			_userInfoHolder = userInfoHolder;
			_bonusCategory = category;
			_bonusType = item;
			_bonusAmount = amount;
			_bonusId = bonusId;
			_bonusPrice = currencyAmount;
			_passedFriends = passedFriends;
			_rank = rank;
		}

		/// <summary>
		/// Category is sent by enum name, so SpinToWin becomes "SpinToWin"; item, friends and rank
		/// pass through as given, and a null item throws here.
		/// </summary>
		public override IClientEventModel GetModel()
		{
			return new BonusEventModel
			{
				EventTs = EventTs.ToString(),
				SessionState = "online",
				coinsBalance = _userInfoHolder.Profile.Coins,
				gemsBalance = _userInfoHolder.Profile.Gems,
				liveBalance = _userInfoHolder.Profile.Lives,
				UserLevel = _userInfoHolder.Profile.Level,
				BonusId = _bonusId,
				bonusType = _bonusType.ToString(),
				bonusCategory = _bonusCategory.ToString(),
				bonusAmount = _bonusAmount,
				passedFriends = _passedFriends,
				ranking = _rank
			};
		}
	}
}
