/*
 * Contracts for winner configuration, prizes, opponent standings and running-contest lists.
 * OpponentsAndPrize is the shared result of both opponents calls and mixes nullable fields with
 * non-nullable ones (TotalWin, ContestEnded, TotalUsersCount) that read as 0 or false when absent.
 * The remaining lists hold nullable numbers element by element.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
using System.Collections.Generic;

namespace BelviRen.Network.Api.Contests.Dto
{
	public class WinnersConfigParams
	{
		/// <summary>
		/// Each list may hold null elements, so readers must check entries as well as the list.
		/// </summary>
		[JsonProperty("participants")]
		public List<int?> Participants;

		[JsonProperty("decreasePrizeRate")]
		public List<double?> DecreasePrizeRate;

		[JsonProperty("winnersSubgroup")]
		public List<int?> WinnersSubgroup;

		[JsonProperty("id")]
		public int? Id;
	}

	public class ContestPrize
	{
		[JsonProperty("place")]
		public int? Place;

		[JsonProperty("balanceBonus")]
		public double BalanceBonus;

		[JsonProperty("id")]
		public long? Id;
	}

	public class OpponentsAndPrize
	{
		[JsonProperty("topFriends")]
		public List<long?> TopFriends;

		[JsonProperty("nearFriends")]
		public List<long?> NearFriends;

		[JsonProperty("numberOfPrizes")]
		public int? NumberOfPrizes;

		[JsonProperty("msToFinish")]
		public long? MsToFinish;

		/// <summary>
		/// Declared int here, while DetailedContestInfo.TotalWin is a double.
		/// </summary>
		[JsonProperty("totalWin")]
		public int TotalWin;

		[JsonProperty("levelGroupId")]
		public long? LevelGroupId;

		[JsonProperty("newFriends")]
		public List<long?> NewFriends;

		[JsonProperty("place")]
		public int? Place;

		[JsonProperty("contestId")]
		public long? ContestId;

		[JsonProperty("contestEnded")]
		public bool ContestEnded;

		[JsonProperty("totalUsersCount")]
		public int TotalUsersCount;

		/// <summary>
		/// Like the other friend lists here, entries are nullable longs, whereas ContestUser.UserId
		/// is a string.
		/// </summary>
		[JsonProperty("botFriends")]
		public List<long?> BotFriends;

		[JsonProperty("opponents")]
		public List<ContestUser> Opponents;
	}

	public class GetRunningContestsByMachineResponse
	{
		[JsonProperty("contest")]
		public DetailedContestInfo Contest;
	}

	/// <summary>
	/// Has no members, so none of the keys in a "prizeRatios" object bind to anything; only the
	/// presence of the object is kept.
	/// </summary>
	public class JsonMap
	{
	}

	public class DetailedContestInfoCollection
	{
		[JsonProperty("items")]
		public List<DetailedContestInfo> Items;
	}
}
