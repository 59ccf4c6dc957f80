/*
 * Switches onto the game thread environment, then works out from the levels config and the
 * player's current profile level whether the challenge feature is unlocked. It stores that result
 * on the challenge system and asks the system to load. Every run recomputes the unlock state, so
 * it follows the profile level current at that time.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using Pulse;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class UpdateChallengesOperation : BaseAsyncOperation
    {
        private readonly ChallengeSystem _challengeSystem;
        private readonly ConfigProvider _configProvider;
        private readonly Game _game;
        private readonly IUserInfoHolder _userInfoHolder;

        public UpdateChallengesOperation(Game game, ChallengeSystem challengeSystem, ConfigProvider configProvider, IUserInfoHolder userInfoHolder)
        {
            _challengeSystem = challengeSystem;
            _configProvider = configProvider;
            _userInfoHolder = userInfoHolder;
            _game = game;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // UpdateChallenges runs after this await, so the challenge system is only touched from
            // the game thread environment, never from the thread that started the operation.
            await SwitchContext.GetAwaiter(_game.Platform.GameThreadEnvironment);
            UpdateChallenges();
        }

        private void UpdateChallenges()
        {
            var levelsConfig = _configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
            // Unlocked is assigned before Load is called, so the two calls keep that order.
            _challengeSystem.Unlocked = levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Challenge, _userInfoHolder.Profile.Level);
            _challengeSystem.Load();
        }
    }
}
