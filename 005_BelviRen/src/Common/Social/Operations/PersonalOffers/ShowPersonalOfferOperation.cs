/*
 * Shows a personal offer popup while a loading screen covers its preparation, and reports both the
 * preparation time and any failure to analytics. The popup's root node comes from the offer's own
 * resources when the loader returns one, otherwise from a generic factory node. The offer is
 * flagged as being viewed while the popup is awaited. On any exception the loading screen is
 * closed, a failed offer action carrying the exception message is tracked, and the exception is
 * rethrown to the caller.
 */
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using Autofac;
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Common.Lobby.PersonalOffers;
using BelviRen.Common.PersonalOffers;
using static BelviRen.Common.Social.Analytics.Events.GenericEvent;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Menu;
using BelviRen.Social.Analytics;
using System;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Common.Social.Analytics;

namespace BelviRen.Common.Social.Operations.PersonalOffers
{
  public class ShowPersonalOfferOperation : BaseAsyncOperation
  {
    private readonly MenuNodesFactory _menuNodesFactory;
    private readonly IPersonalOfferResourceLoader _personalOfferResourceLoader;
    private readonly IScreenShower _screenShower;
    private readonly EventInitiator _eventInitiator;
    private readonly IOperationExecutor _operationExecutor;
    private readonly IAnalyticsService _analyticsService;
    private readonly IGenericEventsFactory _eventsFactory;
    private readonly ILoadingScreen _loadingScreen;
    private readonly IPersonalOffersManager _personalOfferManager;
    private readonly Offer _offer;

    public ShowPersonalOfferOperation(
      Offer offer,
      IScreenShower screenShower,
      EventInitiator eventInitiator,
      ILoadingScreen loadingScreen,
      MenuNodesFactory menuNodesFactory,
      IPersonalOffersManager personalOfferManager,
      IPersonalOfferResourceLoader personalOfferResourceLoader,
      IOperationExecutor operationExecutor,
      IAnalyticsService analyticsService,
      IGenericEventsFactory eventsFactory)
      : base()
    {
      _screenShower = screenShower;
      _eventInitiator = eventInitiator;
      _menuNodesFactory = menuNodesFactory;
      _personalOfferManager = personalOfferManager;
      _personalOfferResourceLoader = personalOfferResourceLoader;
      _operationExecutor = operationExecutor;
      _analyticsService = analyticsService;
      _eventsFactory = eventsFactory;

      _loadingScreen = loadingScreen;
      _offer = offer;
    }

    protected override async Task InternalExecute(CancellationToken token)
    {
      IDisposable loadingShower = null;
      try
      {
        // Measures only the loading screen and popup preparation; it is stopped before the popup
        // is shown.
        var offerLoadingTimeStopwatch = Stopwatch.StartNew();

        loadingShower = new LoadingShower(_loadingScreen).WithWaitingMsg();

        // A null node from the resource loader falls back to the factory's default personal offer
        // node.
        var rootNode = _personalOfferResourceLoader.CreatePopupNode(_offer.PersonalOffer) ??
                       _menuNodesFactory.CreatePersonalOfferNode();
        var popup = new PersonalOfferPopup(_screenShower, _menuNodesFactory, _operationExecutor, _personalOfferManager, _offer, _eventInitiator, _analyticsService, _eventsFactory);
        offerLoadingTimeStopwatch.Stop();
        // Elapsed time is sent as a millisecond string, e.g. 350 ms becomes "350".
        _analyticsService.TrackEvent(_eventsFactory.CreateFromPersonalOffer(GenericEvent.EventName.PersonalOfferLoadingTime, _offer)
          .AddEventValue(offerLoadingTimeStopwatch.ElapsedMilliseconds.ToString())
          .AddEventInitiator(_eventInitiator));

        _offer.IsBeingViewed = true;
        // Show is started first and the loading screen is closed next, so the loading screen is
        // already gone while the popup is awaited rather than covering it.
        var popupTask = popup.Show(rootNode).ConfigureAwait(false);
        loadingShower.Dispose();
        // Cleared so the catch block does not dispose it a second time if awaiting the popup
        // throws.
        loadingShower = null;
        await popupTask;
        _offer.IsBeingViewed = false;
      }
      catch (Exception ex)
      {
        loadingShower?.Dispose();
        _analyticsService.TrackEvent(_eventsFactory.CreateFromPersonalOffer(GenericEvent.EventName.PersonalOfferAction, _offer, ex.Message)
        .AddEventInitiator(_eventInitiator)
        .AddEventValue(GenericEvent.EventValue.Failed));
        throw;
      }
    }
  }
}
