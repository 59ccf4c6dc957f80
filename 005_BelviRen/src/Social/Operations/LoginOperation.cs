/*
 * Logs the player in with a stored authorization key when one exists, and falls back to a
 * standalone connection when there is no key or when key authorization throws. After connecting it
 * tracks a successful login, runs a forced upgrade operation if a client property asks for it, and
 * finally tracks total login time in milliseconds, which includes any time spent in that upgrade.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using static BelviRen.Common.Social.Analytics.Events.GenericEvent;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Social.Operations.PersonalOffers;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using BelviRen.Common.Social.Analytics;
using BelviRen.Social.Operations;

namespace BelviRen.Social.Operations
{
  public class LoginOperation : BaseAsyncOperation
  {
    private readonly IAuthorizationService _authorizationService;
    private readonly BelviRen.Social.Services.IAuthorizationHolder _authorizationHolder;
    private readonly IClientProperties _clientProperties;
    private readonly IOperationExecutor _operationExecutor;
    private readonly ISocialConnector _socialConnector;
    private readonly IAnalyticsService _analyticsService;
    private readonly IGenericEventsFactory _eventsFactory;

    public LoginOperation(
      IAuthorizationService authorizationService,
      IClientProperties clientProperties,
      IOperationExecutor operationExecutor,
      IAuthorizationHolder authorizationHolder,
      ISocialConnector socialConnector,
      IAnalyticsService analyticsService,
      IGenericEventsFactory eventsFactory)
      : base()
    {
      _socialConnector = socialConnector;
      _analyticsService = analyticsService;
      _eventsFactory = eventsFactory;

      _authorizationService = authorizationService;
      _authorizationHolder = authorizationHolder;
      _clientProperties = clientProperties;
      _operationExecutor = operationExecutor;
    }

    protected override async Task InternalExecute(CancellationToken token)
    {
      var startTime = DateTime.UtcNow;

      var authorizationKey = _authorizationHolder.GetAuthorizationKey();
      // Without a stored key no authorization is attempted and ConnectStandalone receives true; a
      // failed key authorization instead connects with false.
      if (authorizationKey != null)
      {
        Exception authorizeException = null;
        try
        {
          await AuthorizeByKey(authorizationKey);
        }
        catch (Exception ex)
        {
          // The exception is kept rather than rethrown so the login continues through the
          // standalone path.
          authorizeException = ex;
        }

        if (authorizeException != null)
        {
          await _socialConnector.ConnectStandalone(false);
        }
      }
      else
      {
        await _socialConnector.ConnectStandalone(true);
      }

      // Tracked on every path that reaches here, including both standalone fallbacks.
      _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LoginAction)
        .AddEventValue(GenericEvent.EventValue.Succeeded));

      // Defaults to false when the client property is absent.
      if (_clientProperties.Get<bool>("showForcedUpgrade", false))
      {
        await _operationExecutor.StartOperation<ForcedUpgradeOperation>().ConfigureAwait(false);
      }

      var totalTimeSpan = DateTime.UtcNow - startTime;
      // Truncated to whole milliseconds, e.g. 1234.7 ms becomes 1234.
      var totalTime = (long)totalTimeSpan.TotalMilliseconds;

      _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.TimeToCompleteLogin)
        .AddEventValue(totalTime.ToString()));
    }

    /// <summary>
    /// Stores the authorization result in the holder; any exception raised while awaiting
    /// propagates to the catch in InternalExecute.
    /// </summary>
    private async Task AuthorizeByKey(string authorizationKey)
    {
      var result = await
        MaybeEx.Try(() => _authorizationService.AuthorizeByKey(authorizationKey)).Do().ConfigureAwait(false);
      result.Do(_authorizationHolder.SetAuthorization);
    }
  }
}
