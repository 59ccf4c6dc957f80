using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
using System.Collections.Generic;

namespace BelviRen.Network.Api.Contests.Dto
{
	/// <summary>
	/// Contracts for the contest-result request, winner configuration, contest users, level groups,
	/// winners, schedules and full contest details. DetailedContestInfo nests WinnersConfig,
	/// LevelGroupContestConfig and ContestPrize lists, and ContestUser is the element type of both
	/// opponent and winner lists. As elsewhere, non-nullable fields (Place, Scores, Id, TotalWin,
	/// ContestEnd, UsersCount, TimeMsToEnd, ContestStart, NextStart, CurrentTime) become 0 when the
	/// key is missing.
	/// </summary>
	public class GetContestResult : BaseRequest
	{
		[JsonProperty("contestId")]
		public long? ContestId;
	}

	public class WinnersConfig
	{
		[JsonProperty("winnersConfigParams")]
		public WinnersConfigParams WinnersConfigParams;

		/// <summary>
		/// Bound to the memberless JsonMap, so ratio entries from the server are not available on
		/// this object.
		/// </summary>
		[JsonProperty("prizeRatios")]
		public JsonMap PrizeRatios;

		[JsonProperty("winners")]
		public List<int?> Winners;
	}

	/// <summary>
	/// Used both for opponents in OpponentsAndPrize and for winners in ContestWinners.
	/// </summary>
	public class ContestUser
	{
		[JsonProperty("socialId")]
		public string SocialId;

		[JsonProperty("avatarId")]
		public string AvatarId;

		[JsonProperty("freshUser")]
		public bool? FreshUser;

		[JsonProperty("name")]
		public string Name;

		[JsonProperty("userWin")]
		public double? UserWin;

		/// <summary>
		/// A string here, unlike UserContestHistory.UserId, which is a nullable long; comparing the
		/// two needs a conversion.
		/// </summary>
		[JsonProperty("userId")]
		public string UserId;

		/// <summary>
		/// Place and Scores are non-nullable and read as 0 when absent, which cannot be told apart
		/// from a real zero.
		/// </summary>
		[JsonProperty("place")]
		public int Place;

		[JsonProperty("contestId")]
		public long? ContestId;

		[JsonProperty("scores")]
		public int Scores;

		[JsonProperty("levelGroupId")]
		public long? LevelGroupId;

		[JsonProperty("friends")]
		public List<long?> Friends;
	}

	public class LevelGroupContestConfig
	{
		[JsonProperty("maxLevel")]
		public int? MaxLevel;

		[JsonProperty("id")]
		public long? Id;

		[JsonProperty("minLevel")]
		public int? MinLevel;
	}

	public class ContestWinners
	{
		[JsonProperty("allPrizes")]
		public List<ContestPrize> AllPrizes;

		[JsonProperty("winners")]
		public List<ContestUser> Winners;
	}

	public class ContestScheduleResult
	{
		[JsonProperty("id")]
		public long Id;

		[JsonProperty("nextStart")]
		public long NextStart;
	}

	/// <summary>
	/// CurrentTime comes in the same response as each NextStart, so both values are taken from the
	/// server's reply.
	/// </summary>
	public class ContestsSchedule
	{
		[JsonProperty("schedules")]
		public List<ContestScheduleResult> Schedules;

		[JsonProperty("currentTime")]
		public long CurrentTime;
	}

	public class DetailedContestInfo
	{
		[JsonProperty("levelGroups")]
		public List<LevelGroupContestConfig> LevelGroups;

		[JsonProperty("winnersConfig")]
		public WinnersConfig WinnersConfig;

		[JsonProperty("name")]
		public string Name;

		[JsonProperty("totalWin")]
		public double TotalWin;

		[JsonProperty("contestEnd")]
		public long ContestEnd;

		/// <summary>
		/// Machine ids are strings here, while GetRunningContestsByMachine sends a nullable long.
		/// </summary>
		[JsonProperty("machines")]
		public List<string> Machines;

		[JsonProperty("usersCount")]
		public int UsersCount;

		[JsonProperty("timeMsToEnd")]
		public long TimeMsToEnd;

		[JsonProperty("defaultPrize")]
		public int? DefaultPrize;

		[JsonProperty("prizeMultiplier")]
		public double? PrizeMultiplier;

		[JsonProperty("dwhEventSent")]
		public bool? DwhEventSent;

		[JsonProperty("contestStart")]
		public long ContestStart;

		[JsonProperty("includesCurrentUser")]
		public bool? IncludesCurrentUser;

		[JsonProperty("id")]
		public long Id;

		[JsonProperty("contestConfigId")]
		public long? ContestConfigId;

		[JsonProperty("prizes")]
		public List<ContestPrize> Prizes;
	}
}
