/*
 * Wraps asynchronous network calls so that each public method runs a caller-supplied task factory
 * and handles one kind of failure. The failures are mapping server error messages to specific
 * exceptions, re-authorizing after an expired session, turning connectivity and parse failures
 * into NoInternetException, retrying a fixed number of times, or reconnecting the social login.
 * Wrappers that take a parameterless factory can wrap one another. Re-authorization writes the new
 * authorization into the shared holder, so later requests use the fresh session.
 */
namespace BelviRen.Social.Lanmeza
{
	public class ExceptionHandlerFacade : BelviRen.Network.IExceptionHandlerFacade
	{
		/// <summary>
		/// Maps the exact Error.Message text of a ServerException to an exception type, which
		/// ServerError builds with the original exception as its single constructor argument.
		/// </summary>
		private readonly System.Collections.Generic.Dictionary<string, System.Type> _knownServerErrors;
		/// <summary>
		/// Lazy, so the authorization service is resolved only when SesionExpired first needs it,
		/// and the social connector only when SocialNotAuthorized does.
		/// </summary>
		private readonly System.Lazy<BelviRen.Network.IAuthorizationService> _authorizationService;
		private readonly BelviRen.Social.Services.IAuthorizationHolder _authorizationHolder;
		private readonly System.Lazy<ISocialConnector> _socialConnector;
		private readonly BelviRen.Common.Portable.Social.Analytics.ISilentCrashTracker _silentCrashTracker;
		private readonly BelviRen.Social.Operations.IOperationExecutor _operationExecutor;

		public ExceptionHandlerFacade(System.Collections.Generic.Dictionary<string, System.Type> knownServerErrors, System.Lazy<BelviRen.Network.IAuthorizationService> authorizationService, BelviRen.Social.Services.IAuthorizationHolder authorizationHolder, System.Lazy<ISocialConnector> socialConnector, BelviRen.Common.Portable.Social.Analytics.ISilentCrashTracker silentCrashTracker, BelviRen.Social.Operations.IOperationExecutor operationExecutor)
		{
			this._operationExecutor=operationExecutor;
			this._knownServerErrors=knownServerErrors;
			this._authorizationService=authorizationService;
			this._authorizationHolder=authorizationHolder;
			this._socialConnector=socialConnector;
			this._silentCrashTracker=silentCrashTracker;
		}
		public async System.Threading.Tasks.Task<TResponse> ServerError<TRequest, TResponse>(System.Func<TRequest, System.Threading.Tasks.Task<TResponse>> taskFactory, TRequest request)
		{
			try
			{
				return await taskFactory(request).ConfigureAwait(true);
			}
			catch (BelviRen.Network.ServerException ex)
			{
				System.Type suppressError;
				// A message with no entry, or a type whose instance is not an Exception, falls
				// through to the bare throw, which rethrows the original ServerException with its
				// stack intact.
				if (this._knownServerErrors.TryGetValue(ex.Error.Message, out suppressError))
				{
					var suppressInstance = System.Activator.CreateInstance(suppressError, new object[] {
						ex
					}) as System.Exception;
					if (suppressInstance!=null)
						throw suppressInstance;
				}
				throw;
			}
		}
		public async System.Threading.Tasks.Task<TResponse> SesionExpired<TRequest, TResponse>(System.Func<TRequest, System.Threading.Tasks.Task<TResponse>> taskFactory, TRequest request)
		{
			BelviRen.Network.SessionExpiredException sessionEx = null;
			try
			{
				return await taskFactory(request).ConfigureAwait(false);
			}
			catch (BelviRen.Network.SessionExpiredException ex)
			{
				sessionEx=ex;
			}
			// Recovers once. With a stored key it re-authorizes by that key, otherwise it
			// authorizes the device locally. The new authorization is stored, its session is
			// copied into the request and the call is repeated. A request that is not a
			// BaseRequest is not retried, so the original SessionExpiredException is thrown even
			// though the new authorization was saved.
			if (sessionEx!=null)
			{
				string auth = this._authorizationHolder.GetAuthorizationKey();
				if (auth!=null)
				{
					try
					{
						var authorization = await this._authorizationService.Value.AuthorizeByKey(auth).ConfigureAwait(false);
						this._authorizationHolder.SetAuthorization(authorization);
						var baseRequest = request as BelviRen.Social.Network.Api.Common.Dto.BaseRequest;
						if (baseRequest!=null)
						{
							baseRequest.Session=authorization.Session;
							return await taskFactory(request).ConfigureAwait(false);
						}
					}
					catch (BelviRen.Network.AuthorizationKeyNotFoundException)
					{
						// The rejected key is dropped, so the next expiry takes the device-local
						// branch instead of failing the same way.
						this._authorizationHolder.RemoveAuthorizationKey();
						throw;
					}
				}
				else
				{
					var authorization = await this._authorizationService.Value.AuthorizeDeviceLocal().ConfigureAwait(false);
					this._authorizationHolder.SetAuthorization(authorization);
					var baseRequest = request as BelviRen.Social.Network.Api.Common.Dto.BaseRequest;
					if (baseRequest!=null)
					{
						baseRequest.Session=authorization.Session;
						return await taskFactory(request).ConfigureAwait(false);
					}
				}
			}
			throw sessionEx;
		}
		public async System.Threading.Tasks.Task<TResponse> NoInternet<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory)
		{
			try
			{
				return await taskFactory().ConfigureAwait(false);
			}
			catch (System.Exception ex)
			{
				// Only the exception and its direct inner exception are inspected. For example, an
				// exception wrapping a WebException becomes a NoInternetException around that
				// inner WebException, while a deeper nesting is rethrown unchanged. A
				// TaskCanceledException is treated the same way as a WebException.
				System.Exception connectivityException = null;
				if (ex is System.Net.WebException)
					connectivityException=ex;
				else if (ex.InnerException!=null&&ex.InnerException is System.Net.WebException)
					connectivityException=ex.InnerException;
				else if (ex is System.Threading.Tasks.TaskCanceledException)
					connectivityException=ex;
				else if (ex.InnerException!=null&&ex.InnerException is System.Threading.Tasks.TaskCanceledException)
					connectivityException=ex.InnerException;
				if (connectivityException!=null)
				{
					if (((connectivityException is System.Net.WebException)||(connectivityException is System.Threading.Tasks.TaskCanceledException)))
						throw new BelviRen.Network.NoInternetException(connectivityException);
				}
				throw;
			}
		}
		public async System.Threading.Tasks.Task<TResponse> RetryWhenNoInternet<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory)
		{
			// Three attempts in total, with no delay between them. Any exception other than
			// NoInternetException escapes at once, and after the third failure the last one is
			// rethrown.
			var triesRemaining = 3;
			BelviRen.Network.NoInternetException lastException = null;
			while (triesRemaining>0)
			{
				try
				{
					return await taskFactory().ConfigureAwait(false);
				}
				catch (BelviRen.Network.NoInternetException exception)
				{
					triesRemaining--;
					lastException=exception;
				}
			}
			throw lastException;
		}
		public async System.Threading.Tasks.Task<TResponse> RetryWhenServerError<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory)
		{
			// Server and parse failures share one budget of three attempts, so two server errors
			// followed by a parse error end the loop with the ParseException.
			var triesRemaining = 3;
			System.Exception lastException = null;
			while (triesRemaining>0)
			{
				try
				{
					return await taskFactory().ConfigureAwait(false);
				}
				catch (BelviRen.Network.ServerException exception)
				{
					triesRemaining--;
					lastException=exception;
				}
				catch (BelviRen.Network.ParseException exception)
				{
					triesRemaining--;
					lastException=exception;
				}
			}
			throw lastException;
		}
		public async System.Threading.Tasks.Task<TResponse> ParseResponseError<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory)
		{
			try
			{
				return await taskFactory().ConfigureAwait(false);
			}
			catch (BelviRen.Network.ParseException ex)
			{
				// The parse failure is recorded silently and then reported to callers as a
				// NoInternetException with a fixed message. Other exceptions pass through
				// untouched.
				this._silentCrashTracker.TrackException(ex);
			}
			throw new BelviRen.Network.NoInternetException("Server returned data that cannot be parsed.");
		}
		public async System.Threading.Tasks.Task<TResponse> SocialNotAuthorized<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory)
		{
			System.Exception authException = null;
			try
			{
				return await taskFactory().ConfigureAwait(false);
			}
			catch (BelviRen.Network.SocialAuthenticationException ex)
			{
				authException=ex;
			}
			if (authException!=null)
			{
				// Reconnects the social account and retries exactly once. A failure on the retry,
				// including another SocialAuthenticationException, propagates to the caller.
				await this._socialConnector.Value.ConnectStandalone(true);
				return await taskFactory().ConfigureAwait(false);
			}
			throw authException;
		}
		/// <summary>
		/// With the default of 1 there is no retry: the first LanmezaAuthException is reported and
		/// rethrown. A value of 0 or less makes no call and throws a null reference.
		/// </summary>
		public async System.Threading.Tasks.Task<TResponse> RetryWhenAuthError<TResponse>(System.Func<System.Threading.Tasks.Task<TResponse>> taskFactory, int triesRemaining = 1)
		{
			BelviRen.Lanmeza.LanmezaAuthException lastKnownException = null;
			while (triesRemaining>0)
			{
				try
				{
					return await taskFactory().ConfigureAwait(false);
				}
				catch (BelviRen.Lanmeza.LanmezaAuthException ex)
				{
					lastKnownException=ex;
					triesRemaining--;
					if (triesRemaining>0)
					{
						// Login runs between attempts but not after the last one. For example,
						// with triesRemaining 2 the sequence is call, fail, login, call, fail, and
						// then only the second exception is tracked and thrown.
						await this._operationExecutor.StartOperation<BelviRen.Lanmeza.LanmezaLoginOperation>();
					}
				}
			}
			this._silentCrashTracker.TrackException(lastKnownException);
			throw lastKnownException;
		}
	}
}
