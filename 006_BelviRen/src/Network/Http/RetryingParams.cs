using System;

namespace BelviRen.Network.Http
{
	/// <summary>
	/// How often a request is sent when the connection fails, and how long to wait between tries.
	/// </summary>
	public class RetryingParams
	{
		public RetryingParams(int attempts, TimeSpan delay)
		{
			Attempts = attempts;
			Delay = delay;
		}

		public int Attempts { get; private set; }
		public TimeSpan Delay { get; private set; }
	}
}
