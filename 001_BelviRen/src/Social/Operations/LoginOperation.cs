/*
 * Logs the player in. A stored authorization key is tried first. The social connector falls back
 * to a standalone connection when there is no key or when the key attempt throws. On either path,
 * if the showForcedUpgrade client property is true, the forced-upgrade operation is then started
 * through the executor and awaited.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
	public class LoginOperation : BaseAsyncOperation
	{
		private readonly IAuthorizationService _authorizationService;
		private readonly IAuthorizationHolder _authorizationHolder;
		private readonly IClientProperties _clientProperties;
		private readonly IOperationExecutor _operationExecutor;
		private readonly ISocialConnector _socialConnector;

		public LoginOperation(
			IAuthorizationService authorizationService,
			IClientProperties clientProperties,
			IOperationExecutor operationExecutor,
			IAuthorizationHolder authorizationHolder,
			ISocialConnector socialConnector)
		{
			_socialConnector = socialConnector;
			_authorizationService = authorizationService;
			_authorizationHolder = authorizationHolder;
			_clientProperties = clientProperties;
			_operationExecutor = operationExecutor;
		}

		protected async override Task InternalExecute(CancellationToken token)
		{
			var authorizationKey = _authorizationHolder.GetAuthorizationKey();

			if (authorizationKey != null)
			{
				Exception authorizationError = null;

				try
				{
					await AuthorizeByKey(authorizationKey);
				}
				catch (Exception exception)
				{
					authorizationError = exception;
				}

				// The exception itself is discarded; only whether one occurred decides the
				// fallback.
				if (authorizationError != null)
				{
					await _socialConnector.ConnectStandalone();
				}
			}
			else
			{
				await _socialConnector.ConnectStandalone();
			}

			// The second argument is the value Get falls back to.
			if (_clientProperties.Get("showForcedUpgrade", false))
			{
				await _operationExecutor.StartOperation<ForcedUpgradeOperation>().ConfigureAwait(false);
			}
		}

		async Task AuthorizeByKey(string authorizationKey)
		{
			var result = 
				await FuncEx.
				Make(() => _authorizationService.AuthorizeByKey(authorizationKey)).
				Try().
				Do().
				ConfigureAwait(false);

			// The outcome from the FuncEx chain is handed to the holder's SetAuthorization through
			// result.Do.
			result.Do(_authorizationHolder.SetAuthorization);
		}

		async Task AuthorizeDeviceLocal()
		{
			var result =
				await FuncEx.
				Make(() => _authorizationService.AuthorizeDeviceLocal()).
				Try().
				Do().
				ConfigureAwait(false);

			result.Do(_authorizationHolder.SetAuthorization);
		}
	}
}
