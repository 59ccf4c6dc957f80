/*
 * Tracks the current challenge, which is a set of missions, and passes gameplay events on to each
 * mission while collecting per-race statistics. Missions come either from the challenge saved in
 * the profile, keeping each mission's done state, or from the challenges config at the profile's
 * ChallengeIndex. Save writes them back into the profile. For a race, the caller hands over a
 * RaceStats object through RaceStats, then calls StartRace, the event methods, Update each frame,
 * OnSummaryScreenOpened and EndRace. Update turns newly finished missions into toasts, and the
 * race start and summary analytics events share one generated game token.
 */
using System;
using Pulse;
using BelviRen.Play.Boosters;
using BelviRen.Utils;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Services;
using Booster = BelviRen.Play.Boosters.Booster;
using BelviRen.Social.Analytics.Events;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;
using BelviRen.Common;

namespace BelviRen.Challenge
{
    public class ChallengeSystem
    {
        /// <summary>
        /// Null until a load runs; the event methods treat null as having no missions, and
        /// HasChallenge treats an empty array as no challenge.
        /// </summary>
        private Mission[] _missions;

        private ToastsSystem _toastsSystem;
        private MissionFactory _missionsFactory;
        /// <summary>
        /// Set from outside; Load produces an empty challenge while it is false.
        /// </summary>
        public bool Unlocked;

        /// <summary>
        /// Parallel to _missions: each flag records that a mission's completion has already been
        /// announced, so Update toasts it only once.
        /// </summary>
        private bool[] _missionCompleted;
        private BelviRen.Common.ConfigProvider _configProvider;
        /// <summary>
        /// Supplied through RaceStats; methods that write to it without a null check need RaceStats
        /// to have been called first.
        /// </summary>
        private RaceStats _raceStats;
        private IAnalyticsService _analyticsService;
        private IUserInfoHolder _userInfoHolder;
        /// <summary>
        /// Token created in StartRace and reused in the summary event, so both analytics events of
        /// one race carry the same id.
        /// </summary>
        private string _gameId;
        public bool HasChallenge { get { return _missions != null && _missions.Length > 0; } }

        /// <summary>
        /// Only the flags are checked; with zero missions the loop is empty and the result is true,
        /// so pair this with HasChallenge.
        /// </summary>
        public bool IsChallengeCompleted
        {
            get
            {
                for (var i = 0; i < _missionCompleted.Length; i++)
                    if (!_missionCompleted[i])
                        return false;
                return true;
            }
        }

        public Mission[] Missions { get { return _missions; } }
        public int Reward { get; private set; }
        public int SkipCost { get; private set; }

        /// <summary>
        /// Keeps the user info holder for profile access; Create stores the other services and
        /// builds the mission factory with that holder.
        /// </summary>
        public ChallengeSystem(
            ConfigProvider configProvider, 
            ToastsSystem toastsSystem,
            IUserInfoHolder userInfoHolder,
            IAnalyticsService analyticsService)
        {
            _userInfoHolder = userInfoHolder;
            Create(configProvider, toastsSystem, userInfoHolder, analyticsService);
        }

        private void Create(
            ConfigProvider configProvider, 
            ToastsSystem toastsSystem,
            IUserInfoHolder userInfoHolder,
            IAnalyticsService analyticsService)
        {
            _configProvider = configProvider;
            _toastsSystem = toastsSystem;
            
            _analyticsService = analyticsService;

            _missionsFactory = new MissionFactory(userInfoHolder);
        }


        /// <summary>
        /// Advances the profile's ChallengeIndex unless it already points at the last config entry,
        /// then loads that entry fresh with all completion flags false. With three challenges,
        /// index 0 becomes 1, while index 2 stays 2 and the last challenge is loaded again.
        /// </summary>
        public void NextChallenge()
        {
            var challengesConfig = _configProvider.Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
            if (_userInfoHolder.Profile.ChallengeIndex < challengesConfig.Challenges.Length - 1)
            {
                _userInfoHolder.Profile.ChallengeIndex++;
            }

            Load(challengesConfig.Challenges[_userInfoHolder.Profile.ChallengeIndex]);
        }

        /// <summary>
        /// Prefers the challenge saved in the profile and restores each mission's state. Otherwise
        /// it builds the challenge from config at ChallengeIndex, or leaves no missions when the
        /// index is past the end of the list.
        /// </summary>
        public void Load()
        {
            if (!Unlocked)
            {
                // _missionCompleted is reset too, so no stale flags from an earlier load remain.
                _missions = new Mission[0];
                _missionCompleted = new bool[0];
                return;
            }

            if (_userInfoHolder.Profile.Challenge != null)
            {
                var missionParams = _userInfoHolder.Profile.Challenge;

                var missions = _configProvider.Get<MissionsConfig>(KnownConfigs.Missions.GetDescription());
                _missions = new Mission[missionParams.Missions.Length];
                _missionCompleted = new bool[missionParams.Missions.Length];
                for (var i = 0; i < missionParams.Missions.Length; i++)
                {
                    // Each saved entry holds a mission id and the serialized state that Save
                    // produced for it.
                    var param = missionParams.Missions[i];
                    var mission = _missionsFactory.Create(param.Id, missions);
                    mission.Load(param.Config);
                    _missions[i] = mission;
                    // Missions already finished before the save start out as announced, so Update
                    // does not repeat their toasts.
                    _missionCompleted[i] = mission.IsDone;
                }

                Reward = missionParams.Reward;
                SkipCost = missionParams.SkipCost;
            }
            else
            {
                var challengesConfig = _configProvider.Get<ChallengesConfig>(KnownConfigs.Challenges.GetDescription());
                if (_userInfoHolder.Profile.ChallengeIndex < challengesConfig.Challenges.Length)
                {
                    Load(challengesConfig.Challenges[_userInfoHolder.Profile.ChallengeIndex]);
                }
                else
                {
                    _missions = new Mission[0];
                }
            }
        }

        /// <summary>
        /// Each config mission is a pair of ints: index 0 is the mission id passed to the factory
        /// and index 1 is its parameter. The completion flags are new and all false.
        /// </summary>
        private void Load(ChallengesConfig.ChallengeConfig config)
        {
            _missions = new Mission[config.Missions.Length];
            _missionCompleted = new bool[config.Missions.Length];
            var missionsConfig = _configProvider.Get<MissionsConfig>(KnownConfigs.Missions.GetDescription());
            for (var i = 0; i < config.Missions.Length; i++)
            {
                var missionParams = config.Missions[i];
                var mission = _missionsFactory.Create(missionParams[0], missionsConfig);
                mission.SetParam(missionParams[1]);
                _missions[i] = mission;
            }

            Reward = config.Reward;
            SkipCost = config.SkipCost;
        }

        /// <summary>
        /// Stores the missions with their state, the reward and the skip cost in the profile. With
        /// no missions it clears the saved challenge, so the next Load falls back to the config.
        /// </summary>
        public void Save()
        {
            if (_missions != null && _missions.Length > 0)
            {
                var challengeParams = new Profile.ChallengeParams();
                challengeParams.Missions = new Profile.MissionParams[_missions.Length];
                for (var i = 0; i < _missions.Length; i++)
                {
                    var mission = _missions[i];
                    var missionParams = new Profile.MissionParams
                    {
                        Id = mission.Id,
                        Config = mission.Save(),
                    };
                    challengeParams.Missions[i] = missionParams;
                }
                challengeParams.Reward = Reward;
                challengeParams.SkipCost = SkipCost;
                _userInfoHolder.Profile.Challenge = challengeParams;
            }
            else
            {
                _userInfoHolder.Profile.Challenge = null;
            }
        }

        /// <summary>
        /// All missions are updated first, so IsDone reflects this frame before the completion
        /// check runs.
        /// </summary>
        public void Update(GameTime time)
        {
            if (_missions == null) return;

            foreach (var mission in _missions)
                mission.Update(time);

            var completed = false;
            for (var i = 0; i < _missions.Length; i++)
            {
                var mission = _missions[i];
                // Only missions not yet announced are checked, so each completion is toasted and
                // counted in ChallengesCompletion just once.
                if (!_missionCompleted[i])
                {
                    bool isDone = mission.IsDone;
                    if (isDone == true)
                    {
                        _missionCompleted[i] = true;
                        completed = true;
                        _toastsSystem.ShowMissionCompleted(mission.Description);
                        if (_raceStats != null)
                            _raceStats.ChallengesCompletion++;
                    }
                }
            }

            // The challenge toast fires only in the frame in which the last mission completes.
            // With three missions, two done earlier and the third finishing now, the mission toast
            // shows and then the challenge toast.
            if (completed)
            {
                var challengeCompleted = true;
                for (var i = 0; i < _missions.Length; i++)
                {
                    if (!_missionCompleted[i])
                    {
                        challengeCompleted = false;
                        break;
                    }
                }

                if (challengeCompleted)
                {
                    _toastsSystem.ShowChallengeCompleted();
                }
            }
        }

        /// <summary>
        /// Only booster types ordered before BigBoosterStart in the enum reach the missions. Larger
        /// types are kept from missions here and in BoosterEnded, BoosterCollected and
        /// BoosterSkipped.
        /// </summary>
        public void BoosterStarted(Booster.Type type)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                if (type < Booster.Type.BigBoosterStart)
                {
                    m.BoosterStarted(type);
                }
            }
        }

        public void BoosterEnded(Booster.Type type)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                if (type < Booster.Type.BigBoosterStart)
                {
                    m.BoosterEnded(type);
                }
            }
        }

        /// <summary>
        /// Race stats are updated even when there are no missions; both the collected total and the
        /// pending coins to add grow by count.
        /// </summary>
        public void CoinsCollected(int count)
        {
            _raceStats.CollectedCoins += count;
            _raceStats.CoinsToAdd += count;

            if (_missions == null) 
                return;

            foreach (var m in _missions)
            {
                m.CoinsCollected(count);
            }
        }

        public void RivalPlayersCollected()
        {
            _raceStats.RivalPlayersCollected++;
        }

        public void CoinsSkipped(int count)
        {
            _raceStats.CoinsSkipped += count;
        }

        public void OnSaveRace(int restoreCost)
        {
            _raceStats.LivesUsed++;
        }

        public void PowerupCollected(Powerup.Type type)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.PowerupCollected(type);
            }
        }

        public void BoosterCollected(Booster.Type type)
        {
            _raceStats.BoostersCollected++;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                if (type < Booster.Type.BigBoosterStart)
                {
                    m.BoosterCollected(type);
                }
            }
        }

        public void BoosterSkipped(Booster.Type boosterType)
        {
            _raceStats.BoostersSkipped++;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                if (boosterType < Booster.Type.BigBoosterStart)
                {
                    m.BoosterSkipped(boosterType);
                }
            }
        }

        public void EnemyKilled(EnemyVehicle.Type type)
        {
            _raceStats.EnemiesKilled ++;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.EnemyKilled(type);
            }
        }

        public void EnemyKilledWithGasTruck(EnemyVehicle.Type type)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.EnemyKilledWithGasTruck(type);
            }
        }

        /// <summary>
        /// Creates the race token, tracks the start event and copies its timestamp into the stats.
        /// The stats are written before the mission check, so a race without a challenge still
        /// records them.
        /// </summary>
        public void StartRace()
        {
            _gameId = ClientEventsSender.GenerateEventToken();
            var raceStartEvent = new RaceStartEvent("raceStartEvent", _gameId);
            _analyticsService.TrackEvent(raceStartEvent);
            _raceStats.GameStartTs = raceStartEvent.EventTs;

            _raceStats.LevelStart = _userInfoHolder.Profile.Level;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.StartRace();
            }
        }

        /// <summary>
        /// Each mission adds its figures to the shared stats before the race event is tracked with
        /// them and the profile. When _missions is null the event is not sent.
        /// </summary>
        public void OnSummaryScreenOpened()
        {
            if (_missions == null) return;

            foreach (var m in Missions)
            {
                m.SummarizeStats(_raceStats);
            }

            _analyticsService.TrackEvent(new RaceEvent("raceEvent", _gameId, _raceStats, _userInfoHolder.Profile));
        }

        public void EndRace()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.EndRace();
            }
        }

        public void RocketAvoided()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.RocketAvoided();
            }
        }

        public void ObstacleAvoided()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.ObstacleAvoided();
            }
        }

        public void KilledBy(Mission.Who who)
        {
            _raceStats.KilledBy = who;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.KilledBy(who);
            }
        }

        public void BumpsEnemy()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.BumpsEnemy();
            }
        }

        public void SideSwipeEnemy()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.SideSwipeEnemy();
            }
        }

        public void SideSwipeObstacle()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.SideSwipeObstacle();
            }
        }

        public void GiftSendedToFriend()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.GiftSendedToFriend();
            }
        }

        /// <summary>
        /// Stores the stats object that this class's counters write to and hands it to every
        /// mission; call it before StartRace and the event methods.
        /// </summary>
        public void RaceStats(RaceStats raceStats)
        {
            _raceStats = raceStats;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.RaceStats(raceStats);
            }
        }

        public void FriendsInvited(int count)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.FriendsInvited(count);
            }
        }

        public void PlayerScoreboardPosition(int playerPosition)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.PlayerScoreboardPosition(playerPosition);
            }
        }

        public void BeatHighscore(long totalScore)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.BeatHighscore(totalScore);
            }
        }

        public void DailyPrizeCollected()
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.DailyPrizeCollected();
            }
        }

        public void LivesChanged(int lives)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.LivesChanged(lives);
            }
        }

        /// <summary>
        /// Skipping a gas powerup clears the GasStationSpawned flag that PowerUpSpawned sets.
        /// </summary>
        public void PowerupSkipped(Powerup.Type powerupType)
        {
            if (powerupType == Powerup.Type.Gas)
            {
                _raceStats.GasStationSpawned = false;
            }

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.PowerupSkipped(powerupType);
            }
        }

        /// <summary>
        /// Only sets the stats flag; missions are not told about spawns.
        /// </summary>
        public void PowerUpSpawned(Powerup.Type powerupType)
        {
            if (powerupType == Powerup.Type.Gas)
            {
                _raceStats.GasStationSpawned = true;
            }
        }

        public void EnemyAvoided(EnemyVehicle.Type enemyType)
        {
            _raceStats.EnemiesAvoided ++;

            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.EnemyAvoided(enemyType);
            }
        }

        public void DamageTaken(int hits)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.DamageTaken(hits);
            }
        }

        public void LineChanged(int line, int linesCount)
        {
            if (_missions == null) return;

            foreach (var m in _missions)
            {
                m.LineChanged(line, linesCount);
            }
        }
    }
}
