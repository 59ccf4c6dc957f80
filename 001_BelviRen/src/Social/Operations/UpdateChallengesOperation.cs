/*
 * Waits for the game-thread environment, then sets whether challenges are unlocked from the levels
 * config and the profile level, and finally reloads the challenge system.
 */
using System.Threading;
using System.Threading.Tasks;
using Pulse;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Social.Services;
using BelviRen.Utils;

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
			// UpdateChallenges runs only after this awaitable from the platform completes,
			// continuing wherever it resumes.
			await _game.Platform.GameThreadEnvironment;

			UpdateChallenges();
		}

		private void UpdateChallenges()
		{
			var levelsConfig = _configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
			// Unlocked is assigned before Load, so loading sees the unlock state for the current
			// profile level.
			_challengeSystem.Unlocked = levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Challenge, _userInfoHolder.Profile.Level);
			_challengeSystem.Load();
		}
	}
}
