/*
 * Posts client analytics events to the "trackEvents" endpoint through the base API service and
 * generates random event tokens. Token generation shares one Random instance, locked on every use.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using BelviRen.Network;

namespace BelviRen.Social.Analytics
{
	public class EventsSendException : Exception
	{
		public EventsSendException(Exception e) : base(e.Message, e)
		{
		}
	}

    public class ClientEventsSender : BaseApiService
    {
		public const int MaxContentSize = 131072;
        public const string ClientEvetsCache = "ClientEvetsCache";

        private const string Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
		private const int EventTokenSize = 24;
		private const string HttpMethod = "POST";

		/// <summary>
		/// Random is not thread-safe, so every use is under a lock on this instance; the nested
		/// lock in GenerateString is re-entrant on the same thread.
		/// </summary>
		private static readonly Random SharedRandom = new Random();

		public ClientEventsSender(IHttpClientFactory clientFactory, IJsonSerializer serializer, IExceptionHandlerFacade exceptionHandlerFacade) : base(clientFactory, serializer, exceptionHandlerFacade)
        {
        }

		public async Task UploadEvents(ClientEventRequest eventRequest)
		{
			var serviceAddress = new ServiceAddress(NetworkConfig.ClientEventsUri, "trackEvents", HttpMethod);
			await FuncEx.Do(FuncEx.Make(() => DoRequest<ClientEventRequest, StandardResponse<object>>(serviceAddress, eventRequest)));
		}

		/// <summary>
		/// Always 24 characters: a random split point of 0 to 23 gives two parts, for example 7 and
		/// 17, each drawn from the 36-character alphabet.
		/// </summary>
		public static string GenerateEventToken()
		{
			lock (SharedRandom)
			{
				var firstPartLength = SharedRandom.Next(EventTokenSize);
				var secondPartLength = EventTokenSize - firstPartLength;
				return GenerateString(firstPartLength) + GenerateString(secondPartLength);
			}
		}

		private static string GenerateString(int length)
	    {
			lock (SharedRandom)
			{
				return new string(Enumerable.Repeat(Chars, length)
					.Select(s => s[SharedRandom.Next(s.Length)]).ToArray());
			}
	    }
	}
}
