/*
 * Looks up retry parameters and a request timeout for each service name and method name pair.
 */
using System;

namespace BelviRen.Network.Http
{
	public interface IRequestSettings
	{
		RetryingParams GetRetryingParams(string serviceName, string methodName);

		TimeSpan GetRequestTimeout(string serviceName, string methodName);
	}
}
