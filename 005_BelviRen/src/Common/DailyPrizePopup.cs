/*
 * Shows the daily prize screen and pays out a finished day. Show reads the push texts, builds the
 * view and controller, and credits coins or gems if the profile's model has NeedCollect set. It
 * then reschedules the reminder push and displays the screen. The returned task stays pending
 * until the close button runs OnOkClicked, which tears everything down and completes it with
 * false. Analytics events record the payout, push changes, opening and closing.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Challenge;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Play.Configs;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
    internal class DailyPrizePopup
    {
        private readonly IScreenShower _screenShower;
        private readonly INotificationsService _notificationService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAnalyticsService _analyticsService;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TopPanel _topPanel;
        private readonly DailyPrizeConfig _config;
        private readonly ToastsSystem _toastSystem;
        private readonly TaskCompletionSource<bool> _taskSource;
        private readonly ChallengeSystem _challengeSystem;
        private readonly string _exchangeId;
        private DailyPrizeController _controller;
        private DailyPrizeView _view;
        private readonly ConfigProvider _configProvider;
        private readonly IGenericEventsFactory _eventsFactory;
        private bool _withJewel;

        /// <summary>
        /// These are defaults only; Show replaces all three from MessageConfig before they are
        /// used.
        /// </summary>
        private string PushTitle = "Daily Challenge";
        private string PushMessage = "Collect your Daily challenge to win the prize!";
        private string PushType = "Daily Challenge";

        public DailyPrizePopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory, TopPanel topPanel,
            ToastsSystem toastSystem, ChallengeSystem challengeSystem, IUserInfoHolder userInfoHolder,
            INotificationsService notificationService, IAnalyticsService analyticsService,
            ConfigProvider configProvider, IGenericEventsFactory eventsFactory)
        {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            // Top panel events are tagged with the daily prize initiator from construction onward,
            // and OnOkClicked clears the tag.
            _topPanel.SetInitiator(GenericEvent.EventInitiator.DailyPrize);
            _config = configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _userInfoHolder = userInfoHolder;
            _notificationService = notificationService;
            // One token per popup, used as the exchange id of the bonus event this instance may
            // send.
            _exchangeId = EventTokenGenerator.GenerateEventToken();
            _taskSource = new TaskCompletionSource<bool>();
            _analyticsService = analyticsService;
            _configProvider = configProvider;
            _eventsFactory = eventsFactory;
        }

        public Task<bool> Show()
        {
            var config = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            PushMessage = config.ReadyPush.Message;
            PushTitle = config.ReadyPush.Title;
            PushType = config.ReadyPush.Type;

            _controller = new DailyPrizeController();
            _view = new DailyPrizeView();
            _view.Create(_menuNodesFactory, _topPanel);
            _view.InitRewards(_config.Prizes);
            _view.CloseBtnClicked += OnOkClicked;
            // The model belongs to the profile, so the CollectPrize call below changes saved state
            // once SaveProfile runs.
            var model = _userInfoHolder.Profile.DailyPrize;
            var value = _config.Prizes[model.DayNumber - 1].Value;
            // Days 1 to 4 pay coins and days 5 to 7 pay gems, so the last three prize values are
            // gem counts.
            var isCoins = model.DayNumber <= 4;
            _view.SetRewardValue(value, isCoins);
            // Captured before CollectPrize clears the flag; it picks the initiator for both the
            // open and the close analytics events.
            _withJewel = model.NeedCollect;
            if (model.NeedCollect)
            {
                // Clearing NeedCollect before _controller.Initialize lets the Update it calls
                // advance the streak when the completed day is already past, because Update
                // returns early while the flag is set.
                model.CollectPrize();
                _toastSystem.ShowDailyRecieved(value, isCoins);
                _challengeSystem.DailyPrizeCollected();
                if(isCoins)
                {
                    _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Daily,
                        BonusEvent.Type.Coins.ToString(), value, 0, null, null));
                    _userInfoHolder.Profile.AddCoins(value);
                }
                else
                {
                    _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Daily,
                        BonusEvent.Type.Gems.ToString(), value, 0, null, null));
                    _userInfoHolder.Profile.AddGems(value);
                }
                _userInfoHolder.SaveProfile();
            }
            
            var curTime = DateTime.Now;
            // Time to the next local midnight plus 20 hours, which is 20:00 tomorrow; called at
            // 15:00 it is 9 h + 20 h = 29 h.
            var nxt = DateTime.Today.AddDays(1).Subtract(DateTime.Now);
            nxt = nxt.Add(TimeSpan.FromHours(20));
            var scheduledPush = _notificationService.CancelLocalPush(PushTitle, PushMessage, PushType);
            if (scheduledPush != null && scheduledPush.When > curTime)
                _analyticsService.TrackEvent(new PushCancellationEvent(scheduledPush.Id, PushMessage));

            // A new reminder is scheduled when no push was pending or the cancelled one was still
            // in the future; a returned push whose time had already passed leads to no new push.
            if ((scheduledPush != null && scheduledPush.When > curTime) || (scheduledPush == null))
            {
                var pushId = EventTokenGenerator.GenerateEventToken();
                _notificationService.SendLocalPush(PushTitle, PushMessage, PushType, nxt, pushId);
                _analyticsService.TrackEvent(new PushSentEvent(pushId, nxt.TotalSeconds, PushMessage));
            }

            _controller.Initialize(_view, _config, model);
            _screenShower.Show(_view);
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.DailyPrizeAction)
                .AddEventInitiator(_withJewel ? GenericEvent.EventInitiator.DailyPrize : GenericEvent.EventInitiator.MainMenu)
                .AddEventValue(GenericEvent.EventValue.Opened));
            // Resolved only by OnOkClicked, with false.
            return _taskSource.Task;
        }

        /// <summary>
        /// Runs on the view's close event. It hides the screen, stops the controller's timer, and
        /// unsubscribes so later clicks do nothing here. Then it logs the close, clears the
        /// initiator set in the constructor, and completes the task Show returned.
        /// </summary>
        private void OnOkClicked()
        {
            SoundsCommon.PlayButtonClick();
            _screenShower.Hide();
            _controller.Deinitialize();
            _view.CloseBtnClicked -= OnOkClicked;

            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.DailyPrizeAction)
    .AddEventInitiator(_withJewel ? GenericEvent.EventInitiator.DailyPrize : GenericEvent.EventInitiator.MainMenu)
    .AddEventValue(GenericEvent.EventValue.Closed));
            _topPanel.ClearInitiator();

            // TrySetResult is used so that a repeated completion does not throw.
            _taskSource.TrySetResult(false);
        }
    }
}
