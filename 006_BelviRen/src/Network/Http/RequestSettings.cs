using System;

namespace BelviRen.Network.Http
{
	/// <summary>
	/// The same settings for every service and method: each request is sent once (the services
	/// choose their retries through the exception handler facade) and times out after 30 seconds.
	/// </summary>
	public class RequestSettings : IRequestSettings
	{
		private static readonly RetryingParams SingleAttempt = new RetryingParams(1, TimeSpan.Zero);
		private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

		public RetryingParams GetRetryingParams(string serviceName, string methodName)
		{
			return SingleAttempt;
		}

		public TimeSpan GetRequestTimeout(string serviceName, string methodName)
		{
			return Timeout;
		}
	}
}
