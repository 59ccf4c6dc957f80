/*
 * Request and response contracts for the combined result-and-winners call, the by-machine lookup
 * and the opponents calls. The opponents request is the base of the collect-and-get-opponents
 * request, so both send the same range and contest id fields.
 */
using Newtonsoft.Json;
using BelviRen.Social.Network.Api.Common.Dto;
using System;

namespace BelviRen.Network.Api.Contests.Dto
{
	public class GetContestResultAndWinners
	{
		[JsonProperty("userContestHistory")]
		public UserContestHistory UserContestHistory;

		[JsonProperty("winners")]
		public ContestWinners ContestWinners;
	}

	public class GetRunningContestsByMachine : BaseRequest
	{
		[JsonProperty("machineId")]
		public long? MachineId;
	}

	public class GetOpponentsRequest : BaseRequest
	{
		[JsonProperty("range")]
		public int? Range;

		[JsonProperty("contestId")]
		public long? ContestId;
	}

	/// <summary>
	/// Inherits Range and ContestId, so its body has all four fields plus the BaseRequest ones;
	/// Index and Count are redeclared here rather than shared with CollectPoints.
	/// </summary>
	public class CollectPointsAndGetOpponentsRequest : GetOpponentsRequest
	{
		[JsonProperty("index")]
		public long Index;

		[JsonProperty("count")]
		public long Count;
	}
}
