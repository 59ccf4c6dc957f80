/*
 * Shows in-app screens from the lobby once the player has run enough races. The game config is
 * read once, when the operation is constructed. Each run compares the profile's RacesBeforeInapp
 * with the config's InAppShowAfterNumberOfRaces. When the threshold is set and has been reached,
 * the in-app service shows its screens through the lobby's ShowInApp and HideInApp, and the inner
 * operation is passed along.
 */
namespace BelviRen.Common.Social.Operations.InApps
{
    using System.Threading;
    using System.Threading.Tasks;
    using BelviRen.Network.Utils;
    using BelviRen.Common.InApp;
    using BelviRen.Lobby;
    using BelviRen.Play;
    using BelviRen.Social.Operations;
    using BelviRen.Social.Services;

    public class ShowInAppsOperation : BaseAsyncOperation
    {
        private readonly IAsyncOperation _operationInsideFlow;
        private readonly IInAppService _inAppService;
        private readonly BelviRenGame _game;
        private readonly LobbyStage _lobbyStage;
        private GameConfig _gameConfig;
        private IUserInfoHolder _userInfoHolder;

        public ShowInAppsOperation(IAsyncOperation operationInsideFlow, IInAppService inAppService, BelviRenGame game, LobbyStage lobbyStage, ConfigProvider configProvider, IUserInfoHolder userInfoHolder)
        {
            _operationInsideFlow = operationInsideFlow;
            _inAppService = inAppService;
            _game = game;
            _lobbyStage = lobbyStage;
            _gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _userInfoHolder = userInfoHolder;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // With a threshold of 3, a count of 2 shows nothing and a count of 3 or more shows; an
            // unset threshold never shows.
            if (_gameConfig.InAppShowAfterNumberOfRaces != null && _userInfoHolder.Profile.RacesBeforeInapp >= _gameConfig.InAppShowAfterNumberOfRaces)
            {
                await _inAppService.ShowInApps(new ScreenShower(_lobbyStage.ShowInApp, _lobbyStage.HideInApp), _game, _operationInsideFlow);
            }
        }
    }
}
