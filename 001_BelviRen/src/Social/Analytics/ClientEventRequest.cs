/*
 * Upload batch: a BaseRequest, whose Session the tracker sets, carrying the list of event entries
 * under "events".
 */
namespace BelviRen.Social.Analytics {
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using BelviRen.Social.Network.Api.Common.Dto;

	public class ClientEventRequest : BaseRequest
	{
		[JsonProperty("events")]
		public List<ClientEventDataRequest> Events { get; set; }
	}
}
