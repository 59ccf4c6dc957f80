/*
 * Declares wrappers named for the failure they deal with: server error, expired session, missing
 * social authorization, no internet, response parsing and authorization errors. Each takes a
 * factory, and sometimes its request, and returns the response task.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Network
{
	public interface IExceptionHandlerFacade
	{
		Task<TResponse> ServerError<TRequest, TResponse>(Func<TRequest, Task<TResponse>> taskFactory, TRequest request);

		Task<TResponse> SesionExpired<TRequest, TResponse>(Func<TRequest, Task<TResponse>> taskFactory, TRequest request);

		Task<TResponse> SocialNotAuthorized<TResponse>(Func<Task<TResponse>> taskFactory);

		Task<TResponse> NoInternet<TResponse>(Func<Task<TResponse>> taskFactory);

		Task<TResponse> RetryWhenNoInternet<TResponse>(Func<Task<TResponse>> taskFactory);

		Task<TResponse> RetryWhenServerError<TResponse>(Func<Task<TResponse>> taskFactory);

		Task<TResponse> ParseResponseError<TResponse>(Func<Task<TResponse>> taskFactory);

		/// <summary>
		/// Because each wrapper is given a factory rather than a running task, it can start the
		/// call again; triesRemaining passes the retry budget along.
		/// </summary>
		Task<TResponse> RetryWhenAuthError<TResponse>(Func<Task<TResponse>> taskFactory, int triesRemaining);
	}
}
