/*
 * Wraps the daily prize popup as an asynchronous operation. The constructor only stores the
 * services. Each execution builds a new DailyPrizePopup from them and awaits it, so the operation
 * ends when the player closes the screen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Challenge;
using BelviRen.Common.Social.Analytics;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Notifications;
using BelviRen.Social.Analytics;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
    internal class ShowDailyPrizeOperation: BaseAsyncOperation
    {
        private readonly IScreenShower _screenShower;
        private readonly MenuNodesFactory _menuNodesFactory;
        private readonly TopPanel _topPanel;
        private readonly ToastsSystem _toastSystem;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly INotificationsService _notificationService;
        private readonly ChallengeSystem _challengeSystem;
        private readonly IAnalyticsService _analyticsService;
        private readonly IGenericEventsFactory _eventsFactory;
        private readonly ConfigProvider _configProvider;

        /// <summary>
        /// The parameter order differs from DailyPrizePopup's constructor, which takes the menu
        /// nodes factory before the top panel and the config provider near the end. InternalExecute
        /// reorders them when forwarding.
        /// </summary>
        public ShowDailyPrizeOperation(IScreenShower screenShower, TopPanel topPanel, MenuNodesFactory menuNodesFactory, ConfigProvider configProvider,
            ToastsSystem toastSystem, ChallengeSystem challengeSystem, IUserInfoHolder userInfoHolder,
            INotificationsService notificationService, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory
            )
        {
            _screenShower = screenShower;
            _topPanel = topPanel;
            _menuNodesFactory = menuNodesFactory;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _userInfoHolder = userInfoHolder;
            _notificationService = notificationService;
            _analyticsService = analyticsService;
            _eventsFactory = eventsFactory;
            _configProvider = configProvider;
        }

        /// <summary>
        /// The popup's bool result is discarded and the token is not consulted, so completion
        /// depends only on the popup closing.
        /// </summary>
        protected override async Task InternalExecute(CancellationToken token)
        {
            await new DailyPrizePopup(_screenShower, _menuNodesFactory, _topPanel, _toastSystem,
                _challengeSystem, _userInfoHolder, _notificationService, _analyticsService, _configProvider, _eventsFactory).Show();
        }
    }
}
