/*
 * Shows a personal offer screen, sends analytics for its opening, purchase start and close, and
 * reports how long it was on screen. The returned task completes when the screen closes. Show must
 * run first, because it creates the screen that both handlers use and subscribes them to it. A buy
 * click runs a purchase operation. Only a successful purchase accepts the offer and closes the
 * screen through DoClose. OnClose runs when the screen raises Close. It unsubscribes the handlers,
 * hides the screen, logs the events and completes the task with false.
 */
using System.Threading.Tasks;
using BelviRen.Common.PersonalOffers;
using BelviRen.Common.Social.Analytics;
using static BelviRen.Common.Social.Analytics.Events.GenericEvent;
using BelviRen.Menu;
using BelviRen.Payments;
using BelviRen.Social.Analytics;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using Action = System.Action;
using Stopwatch = System.Diagnostics.Stopwatch;

namespace BelviRen.Common.Lobby.PersonalOffers
{
    public class PersonalOfferPopup 
    {
	    private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        /// <summary>
        /// The caller awaits this task. It is completed only in OnClose.
        /// </summary>
        private readonly TaskCompletionSource<bool> _taskSource;
        private readonly IOperationExecutor _operationExecutor;
        private readonly IPersonalOffersManager _personalOfferManager;
	    private readonly Offer _personalOffer;
	    private readonly EventInitiator _eventInitiator;
	    private readonly IAnalyticsService _analyticsService;
	    private readonly IGenericEventsFactory _genericEventsFactory;
	    private PersonalOfferScreen _screen;
	    /// <summary>
	    /// Runs from Show until OnClose, and its elapsed milliseconds are sent as the
	    /// displaying-time event value.
	    /// </summary>
	    private readonly Stopwatch _displayingTimeWatch;

	    public PersonalOfferPopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory, IOperationExecutor operationExecutor, IPersonalOffersManager personalOfferManager, Offer personalOffer, EventInitiator eventInitiator, IAnalyticsService analyticsService, IGenericEventsFactory genericEventsFactory)
	    {
		    _personalOffer = personalOffer;
		    _eventInitiator = eventInitiator;
		    _analyticsService = analyticsService;
		    _genericEventsFactory = genericEventsFactory;
		    _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _operationExecutor = operationExecutor;
            _personalOfferManager = personalOfferManager;
            _taskSource = new TaskCompletionSource<bool>();
	        _displayingTimeWatch = new Stopwatch();
        }

        public Task<bool> Show(Pulse.Scene.Node content)
        {
		   _displayingTimeWatch.Start();
	       _screen = new PersonalOfferScreen(content, _personalOffer, _personalOfferManager);
	       _screen.Create(_menuNodesFactory);
	       _screen.Close += OnClose;
		   _screen.BuyButtonClicked += OnBuyButtonClicked;
	       _screenShower.Show(_screen);
           _analyticsService.TrackEvent(_genericEventsFactory.CreateFromPersonalOffer(EventName.PersonalOfferAction, _personalOffer, null).AddEventInitiator(_eventInitiator).AddEventValue(EventValue.Opened));
           return _taskSource.Task;
        }

	    /// <summary>
	    /// The handler is async void because it is attached to the screen's click event. A purchase
	    /// that returns false leaves the offer unaccepted and the screen open, so the user can
	    /// retry or dismiss it.
	    /// </summary>
	    private async void OnBuyButtonClicked()
	    {
		    _analyticsService.TrackEvent(_genericEventsFactory.CreateFromPersonalOffer(EventName.PersonalOfferAction, _personalOffer, null).AddEventInitiator(_eventInitiator).AddEventValue(EventValue.StartPurchase));
            PurchaseTrackingData purchaseAnalyticsData = _genericEventsFactory.GetPurchaseTrackingData(_personalOffer);
            // The initiator is copied onto the purchase data so purchase analytics carry the same
            // source as the offer events.
            purchaseAnalyticsData.Initiator = _eventInitiator;

            bool result = await _operationExecutor.StartOperation<PurchaseOperation, bool>(_personalOffer.PersonalOffer.PaymentOption, purchaseAnalyticsData);
		    if (result)
		    {
				_personalOfferManager.AcceptOffer(_personalOffer);
				_screen.DoClose();
		    }
	    }


        /// <summary>
        /// Any path that raises the screen's Close event ends here.
        /// </summary>
        private void OnClose()
        {
            _screenShower.Hide();
            // Detaching both handlers stops a closed screen from calling back into this popup.
            _screen.Close -= OnClose;
            _screen.BuyButtonClicked -= OnBuyButtonClicked;
            _analyticsService.TrackEvent(_genericEventsFactory.CreateFromPersonalOffer(EventName.PersonalOfferAction, _personalOffer, null).AddEventInitiator(_eventInitiator).AddEventValue(EventValue.Closed));
            // The watch is stopped before its value is read, so the reported time spans exactly
            // Show to close.
            _displayingTimeWatch.Stop();
            _analyticsService.TrackEvent(_genericEventsFactory.CreateFromPersonalOffer(EventName.PersonalOfferDisplayingTime, _personalOffer, null).AddEventInitiator(_eventInitiator).AddEventValue(_displayingTimeWatch.ElapsedMilliseconds.ToString()));
            // TrySetResult does not throw if the task has already completed.
            _taskSource.TrySetResult(false);
        }
    }
}
