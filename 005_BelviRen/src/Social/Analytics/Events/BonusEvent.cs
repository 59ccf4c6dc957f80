/*
 * Describes a bonus the player received, sent as a "bonusEvent" client event. The constructor only
 * stores the bonus details and the user holder, and GetModel builds a BonusEventModel from them.
 * Coins, gems, lives and level are read from the holder's profile each time GetModel runs, so they
 * show the profile at that moment, not at construction.
 */
using System;
using BelviRen.Social.Analytics.Models;
using BelviRen.Social.Services;

namespace BelviRen.Social.Analytics.Events
{
	public class BonusEvent : ClientEvent
	{
		private readonly string _bonusId;
		private readonly Category _bonusCategory;
		private readonly string _bonusType;
		private readonly int _bonusAmount;
	    private readonly int _bonusPrice;
	    private readonly IUserInfoHolder _userInfoHolder;
	    private readonly string _passedFriends;
	    private readonly string _rank;

		public BonusEvent(
            IUserInfoHolder userInfoHolder,
            string bonusId,
			Category category,
			string item,
			int amount,
		    int currencyAmount,
		    string passedFriends,
		    string rank)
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
		/// The category is sent by name, so Category.UnityAds becomes "UnityAds". The constructor's
		/// currencyAmount ends up as bonusPrice.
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
                ranking = _rank,
			    bonusPrice = _bonusPrice
			};
		}

		public enum Category
		{
			Daily = 0,
			Challenge,
			FbConnect,
			SpinToWin,
			WeeklyChallenge,
			ScoreBoard,
			Achivement,
			Gift,
			ChartboostAds,
		    RaceStart,
		    ZentezaAds,
            UnityAds,
		}

        public enum Type
        {
            Lifes = 0,
            Coins,
            Gems,
            Continue,
            BoosterTime,
            DoubleScore,
            QuickStart,
        }
	}
}
