/*
 * Fetches a messenger token, stores it, and tries to attach the social identity to the current
 * server session. How that attempt ends picks the path. A different-id failure asks the player,
 * then either authorizes socially and changes profile, or falls back to standalone login and
 * throws. An authentication failure falls back to standalone login, and any other outcome
 * authorizes socially. Every path that does not throw then runs four follow-up operations one
 * after another through the executor and tracks the total time.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using System.Threading;
using BelviRen.Common;
using BelviRen.Common.Social.Analytics;

namespace BelviRen.Lanmeza
{
	/// <summary>
	/// Signs in through the messenger, links that account to the current game profile, then
	/// refreshes profile, scores and reward. Ends with LanmezaUserCancelledException when the player
	/// declines to switch to the profile that owns the account.
	/// </summary>
	public class LanmezaLoginOperation : BaseAsyncOperation
	{
		
		readonly ISessionHolder _sessionHolder;
		readonly IAuthorizationService _authorizationService;
		readonly IAuthorizationHolder _authorizationHolder;
		readonly IOperationExecutor _operationExecutor;
		readonly ILanmezaApiService _lanmezaApiService;
		readonly IScreenShower _screenShower;
		readonly IUserInfoHolder _userInfoHolder;
		readonly MenuNodesFactory _menuNodesFactory;
		readonly IAnalyticsService _analyticsService;
		readonly IGenericEventsFactory _eventsFactory;
		
		public LanmezaLoginOperation(MenuNodesFactory menuNodesFactory, IScreenShower screenShower, IOperationExecutor operationExecutor, ISessionHolder sessionHolder, IAuthorizationService authorizationService, IAuthorizationHolder authorizationHolder, ILanmezaApiService lanmezaApiService, IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory)
	    {
		   
		    _operationExecutor = operationExecutor;
		    _sessionHolder = sessionHolder;
		    _authorizationService = authorizationService;
		    _authorizationHolder = authorizationHolder;
		    _lanmezaApiService = lanmezaApiService;
			_screenShower = screenShower;
			_userInfoHolder = userInfoHolder;
		    _menuNodesFactory = menuNodesFactory;
		    _analyticsService = analyticsService;
		    _eventsFactory = eventsFactory;
	    }
			
		protected override async Task InternalExecute(CancellationToken token)
		{
			// Taken before any await, so the tracked login time covers the whole flow, including
			// any time the player spends on the confirmation popup.
			var startTime = DateTime.UtcNow;
			var lanmezaToken = await _lanmezaApiService.Login();

			_authorizationHolder.SetLanmezaToken(lanmezaToken);

			var socialAuthorizationInfo = new SocialAuthorizationInfo { SocialNetwork = "lanmeza", SocialToken = _sessionHolder.LanmezaSessionToken };
			// These flags let the update outcome be handled outside the try block. An exception of
			// any other type is only tracked and leaves both flags false, so it falls through to
			// AuthorizeSocial like a success.
			var differentIdsErrorWasThrown = false;
			var socialAuthenticationExceptionWasThrown = false;
			try
			{
				await UpdateSocialAuthorization(socialAuthorizationInfo);
			}
			catch (DifferentSocialIdException)
			{
				differentIdsErrorWasThrown = true;
			}
			catch (SocialAuthenticationException)
			{
				socialAuthenticationExceptionWasThrown = true;
			}
			catch (Exception e)
			{
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaUpdateSocialAuthorization).AddEventValue(GenericEvent.EventValue.Exception).AddAdditionalParams(e.Message));
			}
			
			if (!differentIdsErrorWasThrown && !socialAuthenticationExceptionWasThrown)
			{
				await AuthorizeSocial(socialAuthorizationInfo);
			}
			else if (differentIdsErrorWasThrown)
			{
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaUpdateSocialAuthorization).AddEventValue(GenericEvent.EventValue.DifferentIds));
				
				// Read before the popup and any profile change, so the cancel event records the
				// profile the player stayed on.
				var currentUserId = _userInfoHolder.GetUserInfo().UserId;

				var userConfirmedLogin = await new AreYouSurePopup(_screenShower, _menuNodesFactory).Show();
				if (userConfirmedLogin)
				{
					await AuthorizeSocial(socialAuthorizationInfo);
					// The profile switch runs only after social authorization has been attempted.
					await _operationExecutor.StartOperation<ChangeProfileOperation>();
				}
				else
				{
					_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaUpdateSocialAuthorization).AddEventValue(GenericEvent.EventValue.Cancel).AddFeatureId(currentUserId).AddAdditionalParams(currentUserId));
					
					// Standalone login completes before the caller receives
					// LanmezaUserCancelledException, and the follow-up operations below are
					// skipped on this path.
					await _operationExecutor.StartOperation<LoginStandAloneOperation>();
					throw new LanmezaUserCancelledException();
				}
			}
			else
			{
				await _operationExecutor.StartOperation<LoginStandAloneOperation>();
			}

			// Each operation awaits the previous one, so a failure in one stops the rest and the
			// time event is not sent.
			await _operationExecutor.StartOperation<UpdateLanmezaProfileOperation>();
			await _operationExecutor.StartOperation<SyncUserProfileOperation>();
			await _operationExecutor.StartOperation<UpdateScoreBoardOperation>();
			await _operationExecutor.StartOperation<LanmezaRewardOperation>();

			// For example, if 2.5 seconds elapse, 2500 is sent as the event value string.
			var timeSinceStartInMilliseconds = (DateTime.UtcNow - startTime).TotalMilliseconds;
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaLoginOperationLoginTime)
				.AddEventValue(timeSinceStartInMilliseconds.ToString()));
		}

		private async Task UpdateSocialAuthorization(SocialAuthorizationInfo socialAuthorizationInfo)
		{
			// Sends the current game session token together with the social info; the exceptions
			// that InternalExecute tells apart come from this call.
			var request = new UpdateSocialAuthorizationRequest { Session = _sessionHolder.SessionToken, SocialInfo = socialAuthorizationInfo };
			await _authorizationService.UpdateSocialAuthorization(request).ConfigureAwait(false);
		}


		/// <summary>
		/// Tries social authorization once and, on failure, retries once with the user id of the
		/// ambiguity's new user. The holder is updated only by a successful attempt, and if both
		/// fail, the second failed result is returned with the holder unchanged.
		/// </summary>
		private async Task<DeviceAuthorizationResult> AuthorizeSocial(SocialAuthorizationInfo socialAuthorizationInfo)
		{
			var result = await _authorizationService.AuthorizeSocial(socialAuthorizationInfo).ConfigureAwait(false);
			if (result.Success)
			{
				_authorizationHolder.SetAuthorization(result);
			}
			else
			{
				result = await _authorizationService.AuthorizeSocial(socialAuthorizationInfo, result.UserAmbiguity.NewUser.UserId).ConfigureAwait(false);
				if (result.Success)
				{
					_authorizationHolder.SetAuthorization(result);
				}
			}
			return result;
		}
	}

}
