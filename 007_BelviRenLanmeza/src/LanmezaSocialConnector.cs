/*
 * Implements ISocialConnector for Lanmeza. SendMessage calls the API service directly, and every
 * other supported action starts an operation through the injected executor. Share,
 * ShowInviteFriends and ShowAskForLife catch a LanmezaAuthException, run LoginStandAloneOperation
 * once outside the catch block, and then rethrow the original exception. ShowSendLifes rethrows in
 * the same way but skips that login. Failures other than auth errors are sent to the silent crash
 * tracker before the rethrow. Connect also records a registration success or fail analytics event,
 * while ShareScore and ShareUrl are not supported.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// Routes every social action through the operation executor and the Lanmeza API service;
    /// failures are reported to the silent crash tracker and then rethrown, so callers still see
    /// them.
    /// </summary>
    public class LanmezaSocialConnector : ISocialConnector
    {
        private readonly IOperationExecutor _operationExecutor;
		/// <summary>
		/// This connector's own screen shower, handed to operations next to the one each caller
		/// passes in.
		/// </summary>
		private readonly IScreenShower _screenShower;
        private readonly ILoadingScreen _loadingScreen;
        private readonly ILanmezaApiService _lanmezaApiService;
        private readonly ISilentCrashTracker _silentCrashTracker;
        private readonly IAnalyticsService _analyticsService;
        private readonly IGenericEventsFactory _eventsFactory;

        public LanmezaSocialConnector(IOperationExecutor operationExecutor,
									IScreenShower screenShower,
                                    ILoadingScreen loadingScreen,
                                    ILanmezaApiService lanmezaApiService,
                                    ISilentCrashTracker silentCrashTracker, 
                                    IAnalyticsService analyticsService,
                                    IGenericEventsFactory eventsFactory)
        {
            _operationExecutor = operationExecutor;
	        _screenShower = screenShower;
            _silentCrashTracker = silentCrashTracker;
            _analyticsService = analyticsService;
            _eventsFactory = eventsFactory;
            _loadingScreen = loadingScreen;
            _lanmezaApiService = lanmezaApiService;
        }

		/// <summary>
		/// Use this method to connect at beginning of app and step by step.
		/// </summary>
		public async Task Connect()
		{
		    // The success event is tracked only after the login operation has completed without
		    // throwing.
		    try
		    {
		        await _operationExecutor.StartOperation<LanmezaLoginOperation>();
		        _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.registration).AddEventValue(GenericEvent.EventValue.success));
            }
		    catch (Exception ex)
		    {
                // The exception is tracked and the fail event recorded, carrying ex.Message,
                // before the bare throw rethrows it with its original stack trace.
                _silentCrashTracker.TrackException(ex);
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.registration)
                    .AddEventValue(GenericEvent.EventValue.fail)
                    .AddAdditionalParams(ex.Message));
                throw;
            }
		}

		/// <summary>
		/// Use this method to force user to login and return to selected step with his existing data or empty profile
		/// </summary>
		public async Task ConnectStandalone(bool forceLogout = true)
		{
			await _operationExecutor.StartOperation<LoginStandAloneOperation>();
		}

		/// <summary>
		/// The method is not async, so the NotSupportedException is thrown at the call itself
		/// rather than stored in a returned Task.
		/// </summary>
		public Task ShareScore(int score)
		{
			throw new System.NotSupportedException();
		}

	    public async Task Share(TopPanel top, IScreenShower screenShower)
		{
            bool isAuthException = false;
            // Holds the caught exception so it can be rethrown after the optional login; it stays
            // null on success, so nothing is rethrown.
            ExceptionDispatchInfo capturedException = null;
            try
            {
                // Both the caller's screen shower and _screenShower are passed to the operation,
                // along with the loading screen and the top panel.
                await _operationExecutor.StartOperation<ShowInviteFriendsOperation>(_loadingScreen, top, screenShower, _screenShower);
            }
            catch (LanmezaAuthException authException)
            {
                // Auth failures are not sent to the silent crash tracker; only the general catch
                // below tracks.
                capturedException = ExceptionDispatchInfo.Capture(authException);
                isAuthException = true; // cannot await in the `catch` block, so use a flag variable
            }
            catch (Exception ex)
            {
                capturedException = ExceptionDispatchInfo.Capture(ex);
                // Other failures do not trigger the standalone login fallback.
                isAuthException = false;
                _silentCrashTracker.TrackException(ex);
            }

            // The login runs before the rethrow, so the caller still receives the original failure
            // even when the login succeeds. If the login itself throws, that exception propagates
            // instead and the captured one is lost.
            if (isAuthException)
            {
                // force within-app social auth if app-to-app auth has failed
                await _operationExecutor.StartOperation<LoginStandAloneOperation>();
            }

            if (capturedException != null)
            {
                // ExceptionDispatchInfo.Throw rethrows the captured exception with its original
                // stack trace instead of starting a new trace here.
                capturedException.Throw();
            }
		}

		/// <summary>
		/// Like ShareScore, this throws at call time rather than returning a faulted Task.
		/// </summary>
		public Task ShareUrl(string url, string message)
		{
			throw new System.NotSupportedException();
		}

		public async Task BeSocial()
		{
		    try
		    {
		        await _operationExecutor.StartOperation<BeSocialOperation>();
		    }
		    catch (Exception ex)
		    {
		        // The exception is tracked first, then rethrown unchanged by the bare throw.
		        _silentCrashTracker.TrackException(ex);
		        throw;
		    }
		}

	    /// <summary>
	    /// As in Share, only a LanmezaAuthException triggers the standalone login here; other
	    /// failures are tracked and rethrown without a login attempt.
	    /// </summary>
	    public async Task ShowInviteFriends(TopPanel top, IScreenShower screenShower)
	    {
            bool isAuthException = false;
            ExceptionDispatchInfo capturedException = null;
            try
            {
                // Starts the same operation with the same arguments as Share.
                await _operationExecutor.StartOperation<ShowInviteFriendsOperation>(_loadingScreen, top, screenShower, _screenShower);
            }
            catch (LanmezaAuthException authException)
            {
                capturedException = ExceptionDispatchInfo.Capture(authException);
                isAuthException = true; // cannot await in the `catch` block, so use a flag variable
            }
            catch (Exception ex)
            {
                capturedException = ExceptionDispatchInfo.Capture(ex);
                _silentCrashTracker.TrackException(ex);
            }

            if (isAuthException)
            {
                // force within-app social auth if app-to-app auth has failed
                await _operationExecutor.StartOperation<LoginStandAloneOperation>();
            }

            if (capturedException != null)
            {
                capturedException.Throw();
            }
	    }

	    public async Task ShowSendLifes(TopPanel top, IScreenShower screenShower, List<string> requestList)
	    {
            ExceptionDispatchInfo capturedException = null;
            try
            {
                // requestList is passed through unchanged as the last operation argument.
                await _operationExecutor.StartOperation<SendLifesOperation>(_loadingScreen, top, screenShower, _screenShower, requestList);
            }
            catch (LanmezaAuthException authException)
            {
                // An auth failure is captured and rethrown like any other, but no standalone login
                // follows and the crash tracker is not called.
                capturedException = ExceptionDispatchInfo.Capture(authException);
            }
            catch (Exception ex)
            {
                capturedException = ExceptionDispatchInfo.Capture(ex);
                _silentCrashTracker.TrackException(ex);
            }

            if (capturedException != null)
            {
                capturedException.Throw();
            }
        }

	    public async Task ShowAskForLife(TopPanel top, IScreenShower screenShower, bool showAllFriends)
	    {
            bool isAuthException = false;
            ExceptionDispatchInfo capturedException = null;
            try
            {
                // showAllFriends is the first argument here, ahead of the loading screen and the
                // panels.
                await _operationExecutor.StartOperation<ShowAskForLifeOperation>(showAllFriends, _loadingScreen, top, screenShower, _screenShower);
            }
            catch (LanmezaAuthException authException)
            {
                capturedException = ExceptionDispatchInfo.Capture(authException);
                isAuthException = true; // cannot await in the `catch` block, so use a flag variable
            }
            catch (Exception ex)
            {
                capturedException = ExceptionDispatchInfo.Capture(ex);
                _silentCrashTracker.TrackException(ex);
            }

            if (isAuthException)
            {
                // force within-app social auth if app-to-app auth has failed
                await _operationExecutor.StartOperation<LoginStandAloneOperation>();
            }

            if (capturedException != null)
            {
                capturedException.Throw();
            }
	    }

	    /// Method details: https://developers.lanmeza.com/tools/rest-api/api/messages.html
		public async Task<MessageSentResult> SendMessage(int messageId, string message, string img, string buttonText, params string[] userIds)
        {
            // Declared outside the try so it can be used afterwards; the catch always rethrows, so
            // the variable is assigned whenever execution continues.
            List<LanmezaMessageResponseWithId> lanmezaMessageResponseWithIds;
		    try
		    {
		        // messageId is forwarded as the service's messageType, and message as its title.
		        lanmezaMessageResponseWithIds = await _lanmezaApiService.SendRewardMessage(messageId, message, img, buttonText, userIds);
		    }
		    catch (Exception ex)
		    {
                _silentCrashTracker.TrackException(ex);
		        throw;
		    }

		    // Both lists start empty, so a null response yields a result with no successes and no
		    // failures rather than null.
		    List<string> successList = new List<string>();
		    List<string> failList = new List<string>();

		    if (lanmezaMessageResponseWithIds != null)
		    {
		        // Each response falls into exactly one list: status 0 (SUCCESS) counts as sent,
		        // and any other value, including -200, counts as failed. For example, statuses 0,
		        // 4, 0 for users 11, 12, 13 give a success list of "11","13" and a fail list of
		        // "12". Duplicate ids are kept as returned.
		        var successResults = lanmezaMessageResponseWithIds.Where(f => f.status == (int) LanmezaStatus.SUCCESS);
		        successList = successResults.Select(x => x.userId.ToString()).ToList();

		        var failResults = lanmezaMessageResponseWithIds.Where(f => f.status != (int) LanmezaStatus.SUCCESS);
		        failList = failResults.Select(x => x.userId.ToString()).ToList();
		    }
		    return new MessageSentResult(successList, failList);
		}
    }
}
