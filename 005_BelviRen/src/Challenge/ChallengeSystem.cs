/*
 * Runs the player's current challenge: a set of missions built from the challenges config or
 * restored from the saved profile, fed with race and social events, and written back to the
 * profile. Load decides between restoring Profile.Challenge and building the config entry at
 * Profile.ChallengeIndex. NextChallenge advances that index and builds the next entry, and Save
 * stores each mission's state together with the reward and skip cost. During a race the owner
 * passes in a RaceStats object, then forwards events; most go to every mission, some also update
 * the stats. Update turns newly finished missions into toasts, and the summary screen sends a race
 * analytics event.
 */
using System;
using Pulse;
using BelviRen.Challenge.Missions.Social;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using static BelviRen.Common.Profile;
using BelviRen.Common.Social.Exceptions;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Play.Boosters;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Services;

namespace BelviRen.Challenge
{
	/// <summary>
	/// Shape of the challenges config read through the config provider. Entries are indexed by
	/// Profile.ChallengeIndex. Each Missions row must hold at least two values, because Load reads
	/// row[0] as the factory id and row[1] as the aim.
	/// </summary>
	internal class ChallengesConfig
	{
	    public ChallengeConfig[] Challenges;



        /// <summary>
        /// Single challenge model
        /// </summary>
        public class ChallengeConfig
	    {
            /// <summary>
            /// Array of missions
            /// Missions[n][0] - mission Id
            /// Missions[n][1] - mission aim
            /// </summary>
	        public int[][] Missions;

            /// <summary>
            /// Mission reward
            /// </summary>
	        public int Reward;

            /// <summary>
            /// Skip price
            /// </summary>
	        public int SkipCost;
	    }
	}

	/// <summary>
    /// System that controle missions
    /// </summary>
	public class ChallengeSystem
	{

        /// <summary>
        /// All loaded missions
        /// </summary>
        private Mission[] _missions;

	    /// <summary>
	    /// Must be set before Load. While it is false, Load leaves empty mission and flag arrays,
	    /// so HasChallenge is false and every event handler loops over nothing.
	    /// </summary>
	    public bool Unlocked;

	    /// <summary>
        /// Toast service
        /// </summary>
        private ToastsSystem _toastsSystem;

        /// <summary>
        /// Factory of missions
        /// </summary>
        private MissionFactory _missionsFactory;

        /// <summary>
        /// Check if mssion is completed
        /// </summary>
        private bool[] _missionCompleted;

	    /// <summary>
        /// ConfigProvider service
        /// </summary>
        private ConfigProvider _configProvider;

	    /// <summary>
        /// Race stats service
        /// </summary>
        private RaceStats _raceStats;

	    /// <summary>
	    /// Used only by TrackRaceEnd to send the race event.
	    /// </summary>
	    private IAnalyticsService _analyticsService;

	    /// <summary>
	    /// Source of the profile, which holds ChallengeIndex, the saved Challenge and the data some
	    /// missions are seeded with.
	    /// </summary>
	    private IUserInfoHolder _userInfoHolder;

	    /// <summary>
	    /// Receives the report raised when a race ends with a negative distance.
	    /// </summary>
	    private readonly ISilentCrashTracker _silentCrashTracker;

        /// <summary>
        /// Create challange service.
        /// </summary>
        /// <param name="configProvider">Config provider</param>
        /// <param name="toastsSystem">Toasts</param>
        public ChallengeSystem(ConfigProvider configProvider,
            ToastsSystem toastsSystem,
            IUserInfoHolder userInfoHolder,
            IAnalyticsService analyticsService,
            ISilentCrashTracker silentCrashTracker)
	    {
	        // The holder and the crash tracker are stored here. Create stores the remaining
	        // services and builds the mission factory from the same holder.
	        _userInfoHolder = userInfoHolder;
	        _silentCrashTracker = silentCrashTracker;

	        Create(configProvider, toastsSystem,userInfoHolder, analyticsService);
	    }

        /// <summary>
        /// Check if we have a mission
        /// </summary>
	    public bool HasChallenge => _missions != null && _missions.Length > 0;

        public bool IsChallengeCompleted
        {
            get
            {
                // Reads the completion flags, not IsDone. A mission that has reached its target
                // counts only after Update or Load has flagged it. With an empty flag array the
                // loop does not run, so the result is true.
                for (int i = 0; i < _missionCompleted.Length; i++)
                    if (!_missionCompleted[i])
                        return false;

                return true;
            }
        }

        /// <summary>
        /// Missions
        /// </summary>
        public Mission[] Missions => _missions;

        /// <summary>
        /// Reward for challenge
        /// </summary>
        public int Reward { get; private set; }

	    /// <summary>
        /// Cost fot challenge skip
        /// </summary>
	    public int SkipCost { get; private set; }

	    /// <summary>
        /// Create challenge.
        /// </summary>
        /// <param name="configProvider"><see cref="ConfigProvider"/>Config provider</param>
        /// <param name="toastsSystem"><see cref="ToastsSystem"/>Toast provider</param>
        private void Create(ConfigProvider configProvider, ToastsSystem toastsSystem, IUserInfoHolder  userInfoHolder, IAnalyticsService analyticsService)
		{
		    _configProvider = configProvider;
		    _toastsSystem = toastsSystem;
            _analyticsService = analyticsService;

            // The factory keeps the holder so it can seed missions from the profile, such as the
            // ones that start from the current lives or scoreboard position.
            _missionsFactory = new MissionFactory(userInfoHolder);
		}


        /// <summary>
        ///  Next challenge
        /// </summary>
		public void NextChallenge()
		{
            //Increase index of challenge
            var configChallenges = _configProvider.Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
		    // The index advances only while it is below the last entry. With 3 challenges, index 2
		    // stays 2, so the last challenge is built again.
		    if (_userInfoHolder.Profile.ChallengeIndex < configChallenges.Challenges.Length - 1)
            {
                _userInfoHolder.Profile.ChallengeIndex++;
            }

            // Replaces the current missions with fresh ones and resets their progress.
            // Profile.Challenge keeps the old state until Save overwrites it.
            Load(configChallenges.Challenges[_userInfoHolder.Profile.ChallengeIndex]);
        }

        /// <summary>
        /// Check if this is last challenge
        /// </summary>
        /// <returns>If this is last challenge</returns>
        public bool IsLastChallenge()
        {
            var configChallenges = _configProvider.Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
            // With an empty challenge list, Length - 1 is -1, so any index counts as the last.
            return  _userInfoHolder.Profile.ChallengeIndex >= configChallenges.Challenges.Length - 1;
        }

	    /// <summary>
        ///  Load challenge
        /// </summary>
        public void Load()
		{
			if (!Unlocked)
			{
                _missions = new Mission[0];
                _missionCompleted = new bool[0];
				return;
			}

            // A challenge saved in the profile takes priority over ChallengeIndex. It is replaced
            // only by a later Save.
            if (_userInfoHolder.Profile.Challenge != null)
            {
                // CHALLENGE IS IN PROGRESS - LOAD IT
                var challenge = _userInfoHolder.Profile.Challenge;
                var missableConfig = _configProvider.Get<MissionsConfig>(KnownConfigs.Missions.GetDescription());
                _missions = new Mission[challenge.Missions.Length];
                _missionCompleted = new bool[challenge.Missions.Length];

                for (int i = 0; i < challenge.Missions.Length; i++)
                {
                    var missionData = challenge.Missions[i];
                    // Each mission is rebuilt by its saved factory id, and then its saved string
                    // restores both aim and progress. SetParam is not used on this path.
                    var mission = _missionsFactory.Create(missionData.Id, missableConfig);
                    mission.Load(missionData.Config);
                    _missions[i] = mission;
                    // Flags start from IsDone, so Update will not toast missions that were
                    // finished before the save.
                    _missionCompleted[i] = mission.IsDone;
                }

                // Reward and skip cost come from the saved challenge, not from config, so a config
                // change does not alter a challenge already in progress.
                Reward = challenge.Reward;
                SkipCost = challenge.SkipCost;
            }
            else
            {
                // CHALLENGE NEED TO BE CREATED
                var configChallenges = _configProvider.Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
                // An index past the end of the list leaves the system with no missions.
                if (_userInfoHolder.Profile.ChallengeIndex < configChallenges.Challenges.Length)
                {
                    var challengeConfig = configChallenges.Challenges[_userInfoHolder.Profile.ChallengeIndex];
                    Load(challengeConfig);
                }
                else
                {
                    _missions = new Mission[0];
                }
                
            }
        }

        /// <summary>
        /// Load missions
        /// </summary>
        /// <param name="config">Challenge config.</param>
		private void Load(ChallengesConfig.ChallengeConfig config)
		{
			_missions = new Mission[config.Missions.Length];
            // Fresh missions start with every completion flag false.
            _missionCompleted = new bool[config.Missions.Length];
		    MissionsConfig missableConfig = _configProvider.Get<MissionsConfig>(KnownConfigs.Missions.GetDescription());
            for (var i = 0; i < config.Missions.Length; i++)
			{
				var missionConfig = config.Missions[i];
                var mission = _missionsFactory.Create(missionConfig[0], missableConfig);
				// Gives the mission its aim. For example, row {1, 500} builds the mission with
				// factory id 1 and sets its target to 500.
				mission.SetParam(missionConfig[1]);
			    _missions[i] = mission;
			}

		    Reward = config.Reward;
			SkipCost = config.SkipCost;
		}

	    /// <summary>
        /// Save challenge progress.
        /// </summary>
        public void Save()
        {
            // When there are no missions, Profile.Challenge is cleared, so the next Load builds
            // from config at ChallengeIndex instead.
            if (_missions != null && _missions.Length > 0)
            {
                var challenge = new ChallengeParams
                {
                    Missions = new MissionParams[_missions.Length]
                };

                for (int i = 0; i < _missions.Length; i++)
                {
                    var mission = _missions[i];
                    // The id is recorded so that Load can rebuild the same mission type before
                    // handing its saved string back.
                    var missionData = new MissionParams
                    {
                        Id = mission.Id,
                        Config = mission.Save()
                    };

                    challenge.Missions[i] = missionData;
                }

                challenge.Reward = Reward;
                challenge.SkipCost = SkipCost;

                _userInfoHolder.Profile.Challenge = challenge;
            }
            else
            {
                _userInfoHolder.Profile.Challenge = null;
            }

        }

	    /// <summary>
        /// Update missions
        /// </summary>
        /// <param name="time">Game time</param>
        public void Update(GameTime time)
        {
            if (_missions == null) return;

            // Missions update before completion is checked, so anything they change in this call
            // is seen at once.
            foreach (var mission in _missions)
                mission.Update(time);

            var hasCompletedMissions = false;
            for (int i = 0; i < _missions.Length; i++)
            {
                Mission mission = _missions[i];
                // Flags only go from false to true here. Each mission therefore gives exactly one
                // toast and one ChallengesCompletion increment.
                if (_missionCompleted[i]) continue;

                var isDone = mission.IsDone;
                if (!isDone) continue;

                _missionCompleted[i] = true;
                hasCompletedMissions = true;
                _toastsSystem.ShowMissionCompleted(mission.Description);
                // _raceStats is null until RaceStats has been called, so completions before that
                // are not counted in the stats.
                if (_raceStats != null)
                    _raceStats.ChallengesCompletion++;
            }

            // The challenge toast fires only on the call where the last outstanding mission
            // finishes, so it is shown once. If every mission was already flagged at load, it
            // never fires.
            if (hasCompletedMissions)
            {
                var isCompleted = true;
                for (var i = 0; i < _missions.Length; i++)
                {
                    if (_missionCompleted[i]) continue;

                    isCompleted = false;
                    break;
                }


                if(isCompleted)
                    _toastsSystem.ShowChallengeCompleted();
            }
        }

        /// <summary>
        /// Booster started
        /// </summary>
        /// <param name="type">Booster type</param>
        public void BoosterStarted(Booster.Type type)
        {
			if (_missions == null) return;
	    
	    	foreach (var mission in _missions) {
				// Booster types whose numeric value is 4 or more are not passed to missions. The
				// check does not depend on the mission, so it filters every mission the same way.
				if ((int)type >= 4)
					continue;
				
	        	mission.BoosterStarted(type);
			}
        }

        /// <summary>
        /// Booster ended
        /// </summary>
        /// <param name="type">Booster type</param>
        public void BoosterEnded(Booster.Type type)
        {
			if (_missions == null) return;
	    
	    	foreach (var mission in _missions) {
				// Same filter as BoosterStarted, so start and end events reach missions for the
				// same set of types.
				if ((int)type >= 4)
					continue;
			
	        	mission.BoosterEnded(type);
			}
        }

        /// <summary>
        /// Coins collected
        /// </summary>
        /// <param name="count">Collected coins count.</param>
        public void CoinsCollected(int count)
        {
	        // The stats are updated before the missions check and _raceStats is used directly.
	        // RaceStats(...) must therefore have been called first. The other handlers that write
	        // to _raceStats share this precondition.
	        _raceStats.CollectedCoins += count;
	        _raceStats.CoinsToAdd += count;

			if (_missions == null) return;

			foreach (var mission in _missions)
      	        mission.CoinsCollected(count);
        }

        /// <summary>
        /// King coins collected
        /// </summary>
        public void KingCoinsCollected(int count)
        {
            // King coins go to their own counter and do not add to CollectedCoins or CoinsToAdd.
            _raceStats.KingCollectedCoins += count;
			if (_missions == null) return;

			foreach (var mission in _missions)
				mission.KingCoinsCollected(count);

        }

        /// <summary>
        /// Rivals collected
        /// </summary>
        public void RivalPlayersCollected()
        {
            // Only the race stats are updated; missions are not told.
            _raceStats.RivalPlayersCollected++;
        }

        /// <summary>
        /// Coins skipped.
        /// </summary>
        /// <param name="count">Skipped coins count.</param>
        public void CoinsSkipped(int count)
        {
            _raceStats.CoinsSkipped += count;
        }

        /// <summary>
        /// The three continue handlers only count into the race stats, one counter each.
        /// </summary>
        public void OnBuyContinue()
        {
            _raceStats.ContinuesBought++;
        }

        public void OnWatchVideoContinue()
        {
            _raceStats.ContinuesEarnedWithVideo++;
        }

        public void OnFreeContinue()
        {
            _raceStats.FreeContinuesUsed++;
        }

        /// <summary>
        /// Collect powerup.
        /// </summary>
        /// <param name="type">Powerup type.</param>
        public void PowerupCollected(Powerup.Type type)
        {
		    // Gas pickups are also counted in the stats. Every powerup type, gas included, is then
		    // forwarded to missions.
		    if (type == Powerup.Type.Gas)
                _raceStats.GasStationsCollected++;

			if (_missions == null) return;

			foreach (var mission in _missions)
				mission.PowerupCollected(type);
		}

	    public void BoosterCollected(Booster.Type type)
	    {
            // The stats count every collected booster, including the types the loop below keeps
            // from missions.
            _raceStats.BoostersCollected++;

		    if (_missions == null) return;

	    	foreach (var mission in _missions) {
				if ((int)type >= 4)
					continue;
				
		        mission.BoosterCollected(type);
			}
        }

        public void BoosterSkipped(Booster.Type boosterType)
        {
            // As with collection, the counter includes skipped booster types that missions never
            // hear about.
            _raceStats.BoostersSkipped ++;

            if (_missions == null) return;

			foreach (var mission in _missions) {
				if ((int)boosterType >= 4)
					continue;
				
                mission.BoosterSkipped(boosterType);
			}
        }

        /// <summary>
        /// Collect enemy destruction reward.
        /// </summary>
        /// <param name="type">EnemyVehicle type.</param>
        public void EnemyKilled(EnemyVehicle.Type type)
        {
            // Every kill is counted in the stats whether or not missions are loaded.
            _raceStats.EnemiesKilled++;

		    if (_missions == null) return;

			foreach (var mission in _missions)
			    mission.EnemyKilled(type);
	    }

		public void EnemyKilledWithGasTruck(EnemyVehicle.Type type)
	    {   
		    // Only missions are told; the race stats have no counter for this event.
		    if (_missions == null) return;

			foreach (var mission in _missions)
				mission.EnemyKilledWithGasTruck(type);
	    }

	    /// <summary>
	    /// Set by StartRace and read by TrackRaceEnd. StartRace must come before
	    /// OnSummaryScreenOpened for the event to carry this race's id.
	    /// </summary>
	    private string _gameId;
        /// <summary>
        ///  Handle on startup
        /// </summary>
	    public void StartRace(string gameId)
	    {
	        _gameId = gameId;
	        if (_missions == null) return;

            foreach (var mission in _missions)
                mission.StartRace();
        }

        public void OnSummaryScreenOpened()
        {
            // With no missions array the race end is not tracked either, because TrackRaceEnd
            // comes after this return.
            if (_missions == null) return;

            // Missions summarize before tracking, so anything they write into the stats is part of
            // the analytics event.
            foreach (var mission in this.Missions)
                mission.SummarizeStats(_raceStats);

            TrackRaceEnd();
        }


        /// <summary>
        /// Track race end
        /// </summary>
        private void TrackRaceEnd()
        {
            // A negative distance is reported as a silent exception that lists distance, real
            // distance and the physics distance scale. RecalculateDistance then runs before the
            // event is built, so the event carries the recalculated value.
            if (_raceStats.Distance < 0)
            {
                string errorMessage = string.Format("Distance: {0}| RealDistance: {1}| Physics distance scale: {2}|", 
                    _raceStats.Distance,
                    _raceStats.RealDistance,
                    Physics.DistanceScale);

                _silentCrashTracker.TrackException(new NegativeDistanceException(errorMessage));

                _raceStats.RecalculateDistance();
            }

            _analyticsService.TrackEvent(new RaceEvent(_gameId, _raceStats, _userInfoHolder.Profile));
        }

        /// <summary>
        /// Handle on shutdown
        /// </summary>
        public void EndRace()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.EndRace();
        }

        /// <summary>
        /// Rocket avoided
        /// </summary>
        public void RocketAvoided()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.RocketAvoided();
        }

        /// <summary>
        /// Obstacle avoided
        /// </summary>
        public void ObstacleAvoided()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.ObstacleAvoided();
        }

        /// <summary>
        /// Killed by 
        /// </summary>
        /// <param name="who">Killer</param>
        public void KilledBy(Mission.Who who)
        {
            // Only the last reported cause is kept; a later call overwrites an earlier one.
            _raceStats.KilledBy = who;

            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.KilledBy(who);
        }

        /// <summary>
        /// Bumps enemy
        /// </summary>
        public void BumpsEnemy()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.BumpsEnemy();
        }

        /// <summary>
        /// SideSwipe enemy
        /// </summary>
        public void SideSwipeEnemy()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.SideSwipeEnemy();
        }

        /// <summary>
        /// SideSawpe obstacle
        /// </summary>
        public void SideSwipeObstacle()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.SideSwipeObstacle();
        }

        /// <summary>
        /// Ask friend for gift
        /// </summary>
        /// <param name="count">Friend count</param>
        public void FriendAskedForGift(int count)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.FriendsAskedForGifts(count);
        }

        /// <summary>
        /// RaceStats mission
        /// </summary>
        /// <param name="raceStats">RaceStats</param>
        public void RaceStats(RaceStats raceStats)
        {
            // The stats object is stored even when there are no missions, so the stat-only
            // handlers can use it.
            _raceStats = raceStats;

            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.RaceStats(raceStats);
        }

        /// <summary>
        /// Friends invited
        /// </summary>
        /// <param name="count">Friends count</param>
        public void FriendsInvited(int count)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.FriendsInvited(count);
        }

        /// <summary>
        /// Get place on scoreboard
        /// </summary>
        /// <param name="playerPosition">Place on scoreboard</param>
        public void PlayerScoreboardPosition(int playerPosition)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.PlayerScoreboardPosition(playerPosition);
        }

        /// <summary>
        /// Beat highscore
        /// </summary>
        /// <param name="totalScore">Score</param>
        public void BeatHighscore(long totalScore)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.BeatHighscore(totalScore);
        }

        /// <summary>
        /// Collect daily prize
        /// </summary>
        public void DailyPrizeCollected()
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.DailyPrizeCollected();
        }

        /// <summary>
        /// Lives count changed
        /// </summary>
        /// <param name="lives">Lives count</param>
        public void LivesChanged(int lives)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.LivesChanged(lives);
        }

        /// <summary>
        /// Power up skipped
        /// </summary>
        /// <param name="powerupType">Power up type</param>
        public void PowerupSkipped(Powerup.Type powerupType)
        {
            // A skipped gas powerup clears the flag that PowerUpSpawned set.
            if (powerupType == Powerup.Type.Gas)
        	    _raceStats.GasStationSpawned = false;

            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.PowerupSkipped(powerupType);
        }

        public void PowerUpSpawned(Powerup.Type powerupType)
        {
            // Only gas spawns are tracked. Missions are not told about spawns at all.
            if (powerupType == Powerup.Type.Gas)
            {
                _raceStats.GasStationsSpawned++;
                _raceStats.GasStationSpawned = true;
            }
        }

        public void EnemyAvoided(EnemyVehicle.Type enemyType)
        {

            // Every avoided enemy is counted in the stats, whatever its type.
            _raceStats.EnemiesAvoided++;

            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.EnemyAvoided(enemyType);
        }

	    public void DamageTaken(int hits)
	    {
		    if (_missions == null) return;

            foreach (var mission in _missions)
                mission.DamageTaken(hits);
	    }

	    /// <summary>
	    /// The raw lane index and lane count are forwarded, and each mission interprets them
	    /// itself.
	    /// </summary>
	    public void LineChanged(int line, int linesCount)
	    {
			if (_missions == null) return;

            foreach (var mission in _missions)
                mission.LineChanged(line, linesCount);
        }
	}
}
