/*
 * Async operation that shows the daily-prize popup and finishes when it closes. The constructor
 * loads the daily-prize config once. Each Execute builds a new popup with the injected services
 * and awaits its Show task.
 */
using Autofac;
using BelviRen.Challenge;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Notifications;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Analytics;

namespace BelviRen.Common {
    class ShowDailyPrizeOperation : BaseAsyncOperation {
        readonly IScreenShower _screenShower;
        readonly MenuNodesFactory _menuNodesFactory;
        readonly DailyPrizeConfig _config;
        readonly TopPanel _topPanel;
        readonly ToastsSystem _toastSystem;
        readonly IUserInfoHolder _userInfoHolder;
        readonly INotificationsService _notificationService;
        readonly ChallengeSystem _challengeSystem;

        IAnalyticsService _analyticsService;

        readonly ConfigProvider _configProvider;

        public ShowDailyPrizeOperation(IScreenShower screenShower, TopPanel topPanel, MenuNodesFactory menuNodesFactory, ConfigProvider configProvider, ToastsSystem toastSystem, ChallengeSystem challengeSystem, IUserInfoHolder userInfoHolder, INotificationsService notificationService, IAnalyticsService analyticsService) {
            _screenShower = screenShower;
            _topPanel = topPanel;
            _menuNodesFactory = menuNodesFactory;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _userInfoHolder = userInfoHolder;
            _notificationService = notificationService;

            // Read once at construction and shared by every execution of this operation.
            _config = configProvider.Get<DailyPrizeConfig>(KnownConfigs.DailyPrize.GetDescription());
            _analyticsService = analyticsService;
            _configProvider = configProvider;
        }

        protected override async Task InternalExecute(CancellationToken token) {
            // A new popup per run gets its own exchange token and completion task, and the await
            // ends when the player closes it.
            await new DailyPrizePopup(_screenShower, _menuNodesFactory, _topPanel, _config, _toastSystem, _challengeSystem, _userInfoHolder, _notificationService, _analyticsService, _configProvider).Show();
        }

        
    }
}
