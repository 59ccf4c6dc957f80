/*
 * JSON contracts for contest results, contest history and point collection, mapped field by field
 * with JsonProperty names. Non-nullable fields such as Place, ContestId, Rewarded, Updated, Index
 * and Count fall back to zero or false when the server omits them, while nullable ones stay null.
 * Nullable fields therefore let callers tell "absent" apart from zero.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
using System;
using System.Collections.Generic;

namespace BelviRen.Network.Api.Contests.Dto
{
	public class GetContestResultResponse
	{
		[JsonProperty("userContestHistory")]
		public UserContestHistory UserContestHistory;

		[JsonProperty("user")]
		public BelviRen.Social.Network.Api.Common.Dto.User User;
	}

	/// <summary>
	/// Also serves as the request body for getContestResultAndWinners; a null ContestId is sent
	/// as-is.
	/// </summary>
	public class GetContestWinnersRequest : BaseRequest
	{
		[JsonProperty("contestId")]
		public long? ContestId;
	}

	/// <summary>
	/// Shared by GetContestResultResponse, GetContestResultAndWinners and
	/// UserContestHistoryCollection, so a field change here alters all three responses.
	/// </summary>
	public class UserContestHistory
	{
		[JsonProperty("balancePrize")]
		public double? BalancePrize;

		[JsonProperty("socialGiftToken")]
		public string SocialGiftToken;

		[JsonProperty("levelGroupMinLevel")]
		public int? LevelGroupMinLevel;

		[JsonProperty("levelGroupMaxLevel")]
		public int? LevelGroupMaxLevel;

		[JsonProperty("contestName")]
		public string ContestName;

		[JsonProperty("userId")]
		public long? UserId;

		[JsonProperty("contestEndDate")]
		public long? ContestEndDate;

		[JsonProperty("levelGroupId")]
		public long? LevelGroupId;

		[JsonProperty("toDelete")]
		public bool? ToDelete;

		[JsonProperty("score")]
		public int? Score;

		/// <summary>
		/// Place, ContestId and Rewarded are non-nullable, so a missing value reads as 0 or false
		/// rather than null.
		/// </summary>
		[JsonProperty("place")]
		public int Place;

		[JsonProperty("contestId")]
		public long ContestId;

		[JsonProperty("contestStartDate")]
		public long? ContestStartDate;

		[JsonProperty("rewarded")]
		public bool Rewarded;

		[JsonProperty("id")]
		public string Id;
	}

	public class CollectPoints : BaseRequest
	{
		[JsonProperty("index")]
		public long Index;

		[JsonProperty("count")]
		public long Count;
	}

	public class CollectPointsResponse
	{
		[JsonProperty("updated")]
		public bool Updated;
	}

	/// <summary>
	/// Items stays null, not empty, when the response has no "items" key.
	/// </summary>
	public class UserContestHistoryCollection
	{
		[JsonProperty("items")]
		public List<UserContestHistory> Items;
	}
}
