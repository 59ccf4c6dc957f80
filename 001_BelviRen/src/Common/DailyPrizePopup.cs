/*
 * Runs one showing of the daily-prize screen and returns a task that completes with false when the
 * player closes it. Show reads the reminder texts from the message config and builds a fresh
 * controller and view. If the model is waiting for collection, it pays the day's prize and saves
 * the profile. It then replaces the local reminder push and shows the screen. OnOkClicked hides
 * the screen, detaches everything and completes the task.
 */
using BelviRen.Challenge;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Notifications;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;
using BelviRen.Utils;
using System;
using System.Threading.Tasks;

namespace BelviRen.Common {
    class DailyPrizePopup {
        readonly IScreenShower _screenShower;
        readonly INotificationsService _notificationService;
        readonly IUserInfoHolder _userInfoHolder;
        readonly IAnalyticsService _analyticsService;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly TopPanel _topPanel;
        readonly DailyPrizeConfig _config;
        readonly ToastsSystem _toastSystem;
        readonly TaskCompletionSource<bool> _taskSource;

        readonly ChallengeSystem _challengeSystem;

        readonly string _exchangeId;

        DailyPrizeController _controller;
        DailyPrizeView _view;

        /// <summary>
        /// Defaults only; Show overwrites all three from the message config before any push call.
        /// </summary>
        string PushTitle = "Daily Challenge";
        string PushMessage = "Collect your Daily challenge to win the prize!";
        string PushType = "Daily Challenge";

        readonly ConfigProvider _configProvider;

        public DailyPrizePopup(IScreenShower screenShower, MenuNodesFactory menuNodesFactory, TopPanel topPanel,
            DailyPrizeConfig config, ToastsSystem toastSystem, ChallengeSystem challengeSystem, IUserInfoHolder userInfoHolder, 
            INotificationsService notificationService, IAnalyticsService analyticsService, ConfigProvider configProvider) {
            _screenShower = screenShower;
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _config = config;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _userInfoHolder = userInfoHolder;
            _notificationService = notificationService;
            // One token per popup, used by every bonus event raised during this showing.
            _exchangeId = ClientEventsSender.GenerateEventToken();
            // Completed only in OnOkClicked, so a caller awaiting Show waits until the screen is
            // closed.
            _taskSource = new TaskCompletionSource<bool>();

            _analyticsService = analyticsService;
            _configProvider = configProvider;
        }

        public Task<bool> Show() {
            var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            PushMessage = messageConfig.ReadyPush.Message;
            PushTitle = messageConfig.ReadyPush.Title;
            PushType = messageConfig.ReadyPush.Type;

            _controller = new DailyPrizeController();
            _view = new DailyPrizeView();
            _view.Create(_menuNodesFactory, _topPanel);

            _view.InitRewards(_config.Prizes);
            _view.CloseBtnClicked += OnOkClicked;
            DailyPrizeModel dailyPrize = _userInfoHolder.Profile.DailyPrize;

            int prizeValue = _config.Prizes[dailyPrize.DayNumber - 1].Value;
            // Days 1 to 4 pay coins and later days pay gems; the same flag picks the toast, the
            // analytics type and the profile method.
            bool isCoinsPrize = dailyPrize.DayNumber <= 4;
            _view.SetRewardValue(prizeValue, isCoinsPrize);

            if (dailyPrize.NeedCollect) {
                // Clearing NeedCollect before the profile is saved keeps a reopened popup from
                // paying the same prize twice.
                dailyPrize.CollectPrize();
                _toastSystem.ShowDailyRecieved(prizeValue, isCoinsPrize);
                _challengeSystem.DailyPrizeCollected();
                if (isCoinsPrize) {
                    _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Daily, BonusEvent.Type.Coins.ToString(), prizeValue));
                    _userInfoHolder.Profile.AddCoins(prizeValue);
                } else {
                    _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.Daily, BonusEvent.Type.Gems.ToString(), prizeValue));
                    _userInfoHolder.Profile.AddGems(prizeValue, true);
                }
                _userInfoHolder.SaveProfile();       
            }

            DateTime date = DateTime.Now;
            TimeSpan time = DateTime.Today.AddDays(1).Subtract(DateTime.Now);
            // Remaining time to midnight plus 20 hours gives 20:00 tomorrow; at 15:00 that is 9 h
            // + 20 h = 29 h.
            time = time.Add(TimeSpan.FromHours(20));
            INotificationMessage pushMessageOld = _notificationService.CancelLocalPush(PushTitle, PushMessage, PushType);
            // A returned message still due in the future counts as a pending push that was
            // cancelled and is logged.
            if (pushMessageOld != null && pushMessageOld.When > date) {
                _analyticsService.TrackEvent(new PushCancellationEvent(pushMessageOld.Id, PushMessage));
            }
            // A new reminder is scheduled when there was no previous message or it was still
            // pending; when the returned message is already past, none is sent.
            if ((pushMessageOld != null && pushMessageOld.When > date) || (pushMessageOld == null)) {
                var id = ClientEventsSender.GenerateEventToken();
                _notificationService.SendLocalPush(PushTitle, PushMessage, PushType, time, id);
                _analyticsService.TrackEvent(new PushSentEvent(id, time.TotalSeconds, PushMessage));
            }

            // Initialize calls model.Update, which does nothing while NeedCollect is set, so
            // collecting first lets a finished day roll over before the state is shown.
            _controller.Initialize(_view, _config, dailyPrize);
            _screenShower.Show(_view);

            return _taskSource.Task;
        }

        /// <summary>
        /// The timer is stopped and the handler removed before the task completes; TrySetResult
        /// keeps a second completion from throwing.
        /// </summary>
        void OnOkClicked() {
            SoundsCommon.PlayButtonClick();
            _screenShower.Hilde();
            _controller.Deinitialize();
            _view.CloseBtnClicked -= OnOkClicked;
            _taskSource.TrySetResult(false);
        }
    }
}
