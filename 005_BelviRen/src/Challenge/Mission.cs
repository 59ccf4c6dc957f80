/*
 * Defines the mission base type and the factory that builds missions from numeric ids. A Mission
 * exposes Target and Current, counts as done once Current reaches Target, and saves and loads its
 * state as a string. It has a virtual hook for each game event, all empty by default, so
 * subclasses override only what they track. MissionFactory maps each id to a concrete mission with
 * fixed constructor arguments. It then sets Id and the Format text from MissionsConfig, falling
 * back to "Mission #id" when no text is configured.
 */
using Newtonsoft.Json;
using Pulse;
using BelviRen.Common;
using BelviRen.Play;
using BelviRen.Play.Boosters;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;
using BelviRen.Social.Services;
using BelviRen.Challenge.Missions;
using BelviRen.Challenge.Missions.Social;

namespace BelviRen.Challenge
{

    /// <summary>
    /// Every hook is a no-op here, so a subclass reacts only to the events it overrides.
    /// Intermediate classes such as CollectMission add their own handling, which a further override
    /// reaches only through its base call.
    /// </summary>
    public abstract class Mission
    {
        /// <summary>
        /// Cause passed to KilledBy and kept in the race stats by ChallengeSystem. The crash
        /// missions compare it against Rocket and Obstacle.
        /// </summary>
        public enum Who
        {
            None,
            Rocket,
            Obstacle,
            Enemy
        }

        /// <summary>
        /// Mission id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Done as soon as Current reaches or passes Target. Current 5 with Target 5 is done, and a
        /// mission whose Target is still 0 is done at once.
        /// </summary>
        public bool IsDone => Current >= Target;

        public abstract int Target { get; }
        public abstract int Current { get; }

        public virtual string Description
        {
            // Format is a composite format string with Target as argument {0}. For example, "Reach
            // {0}" with Target 1000 gives "Reach 1000".
            get { return string.Format(Format, Target);}
        }

        public string Format { get; set; }

        /// <summary>
        /// The returned string is stored in the profile and later handed to Load on a mission built
        /// from the same id.
        /// </summary>
        public abstract string Save();

        public abstract void Load(string config);

        /// <summary>
        /// Used instead of Load when a mission is built fresh from config and only receives its
        /// aim.
        /// </summary>
        public abstract void SetParam(int param);

        public virtual void BoosterStarted(Booster.Type type) {
            //  Do nothing by default
        }

        public virtual void BoosterEnded(Booster.Type type) {
            //  Do nothing by default
        }

        public virtual void CoinsCollected(int count)
        {
            //  Do nothing by default
        }

        public virtual void KingCoinsCollected(int count)
        {
            //  Do nothing by default
        }

        public virtual void EnemyKilled(EnemyVehicle.Type type) {
            //  Do nothing by default
        }
        public virtual void EnemyKilledWithGasTruck(EnemyVehicle.Type type)
        {
            //missions overload
        }

        public virtual void PowerupCollected(Powerup.Type type) {
            //  Do nothing by default
        }

        public virtual void BoosterCollected(Booster.Type type)
        {
            //  Do nothing by default
        }

        public virtual void StartRace()
        {
            //  Do nothing by default
        }

        public virtual void EndRace()
        {
            //  Do nothing by default
        }

        public virtual void ObstacleAvoided()
        {
            //  Do nothing by default
        }

        public virtual void RocketAvoided()
        {
            //  Do nothing by default
        }

        public virtual void KilledBy(Who who)
        {
            // Do nothing by default
        }

        public virtual void BumpsEnemy()
		{
		    // do nothing by default
		}

		public virtual void SideSwipeEnemy()
		{
		    // do nothing by default
		}

        public virtual void SideSwipeObstacle()
        {
            // do nothing by default
        }

        public virtual void FriendsAskedForGifts(int count)
        {
            // do nothing by default
        }

        /// <summary>
        /// Called when ChallengeSystem receives the stats object for a race, before any event
        /// handler that reads it.
        /// </summary>
        public virtual void RaceStats(RaceStats raceStats)
        {
            // do nothing by default
        }

        /// <summary>
        /// Called when the summary screen opens, before the race analytics event is sent.
        /// </summary>
        public virtual void SummarizeStats(RaceStats raceStats)
        {
            // do nothing by default

        }

        /// <summary>
        ///  Update mission
        /// </summary>
        /// <param name="time">Game time</param>
        public virtual void Update(GameTime time)
        { /* Do nothing by default */ }

        public virtual void FriendsInvited(int count)
        {
            // Do nothing by default
        }
        
        public virtual void PlayerScoreboardPosition(int playerPosition)
        {
            // Do nothing by default
        }

        public virtual void BeatHighscore(long totalScore)
        {
            // Do nothing by default
        }

        public virtual void DailyPrizeCollected()
        {
            // Do nothing by default
        }

        public virtual void LivesChanged(int lives)
        {
            // Do nothing by default
        }

        public virtual void BoosterSkipped(Booster.Type boosterType)
        {
            // Do nothing by default
        }

        public virtual void PowerupSkipped(Powerup.Type powerupType)
        {
            // Do nothing by default
        }

        public virtual void EnemyAvoided(EnemyVehicle.Type enemyType)
        {
            // Do nothing by default
        }

        public virtual void DamageTaken(int hits)
        {
            // Do nothing by default
        }

        public virtual void LineChanged(int line, int linesCount)
        {
            // Do nothing by default
        }
    }

    internal class MissionFactory
    {
	    private readonly IUserInfoHolder _userInfoHolder;

	    public MissionFactory(IUserInfoHolder userInfoHolder)
		{
	        _userInfoHolder = userInfoHolder;
	    }

        /// <summary>
        /// Create mission
        /// </summary>
        /// <param name="id">Mission id</param>
        public Mission Create(int id, MissionsConfig config)
        {
            // An unknown id gives null. In that case Id and Format are left unset and null is
            // returned to the caller.
            var mission = CreateInternal(id);
            if (mission != null)
            {
                mission.Id = id;
                string description;
                // Text configured for the id wins; otherwise, for example, id 7 gets "Mission #7".
                if (config.Missions.TryGetValue(id, out description))
                    mission.Format = description;
                else
                    mission.Format = string.Format("Mission #{0}", id);
            }
            return mission;
        }

        private Mission CreateInternal(int id)
        {
            // Several ids share a class and differ only in arguments. For collect missions the
            // bool is passed as oneGame, so ids 1 and 10 both count coins, but id 10 drops an
            // unfinished count at race end.
            switch (id)
            {
                case 1:
                    return new CollectCoinsMission(false);
                case 2:
                    return new CollectBoosterMission(Booster.Type.Nitro, false);
                case 3:
                    return new CollectBoosterMission(Booster.Type.Magnet, false);
                case 4:
                    return new CollectBoosterMission(Booster.Type.X2, false);
                case 5:
                    return new CollectBoosterMission(Booster.Type.Doubleshot, false);
                case 6:
                    return new CollectRepairKitMission(false);
                case 7:
                    return new CollectCoinsMissionWithBooster(false, Booster.Type.Magnet);
                case 8:
			 		return new CollectCoinsMissionWithBooster(false, Booster.Type.Nitro);
                case 9:
                    return new CollectAllCoinsMission();
                case 10:
                    return new CollectCoinsMission(true);
                case 11:
                    return new CollectBoosterMission(Booster.Type.Doubleshot, true);
                case 12:
                    return new CollectBoosterMission(Booster.Type.Nitro, true);
                case 13:
                    return new CollectBoosterMission(Booster.Type.Magnet, true);
                case 14:
                    return new CollectBoosterMission(Booster.Type.X2, true);
                case 15:
                    return new CollectRepairKitMission(true);
                case 16:
                    return new HaveAllPowerUpsMission();
                case 17:
                    return new KillEnemiesMission(false);
                case 18:
                    return new KillEnemiesWithBoosterMission(false, Booster.Type.Doubleshot);
                case 19:
                    return new KillAllEnemiesMission();
                case 20:
                    return new KillEnemyMission(EnemyVehicle.Type.ShieldedVan, false);
                case 21:
                    return new KillEnemyMission(EnemyVehicle.Type.ShootingJeep, false);
                case 22:
                    return new KillEnemyMission(EnemyVehicle.Type.GasTruck, false);
                case 23:
                    return new KillEnemyMission(EnemyVehicle.Type.Tank, false);
                case 24:
			        return new KillEnemiesWithGusTruckMission(false);
                case 25:
                    return new CrashInRocketsMission(false);
                case 26:
                    return new CrashInObstaclesMission(false);
                case 27:
                    return new BumpEnemiesMission(false);
                case 28:
			        return new SideSwipeEnemiesMission(false);
                case 29:
					return new SideSwipeObstaclesMission(false);
                case 30:
                    return new DieInFirstSecondsMission();
                case 31:
                    return new SideSwipeEnemiesMission(true);
                case 32:
                    return new SideSwipeObstaclesMission(true);
                case 33:
                    return new KillEnemiesMission(true);
                case 34:
                    return new AvoidRocketsMission(false);
                case 35:
                    return new AvoidObstaclesMission(false);
                case 36:
			        return new AvoidCoinsMission();
                case 37:
                    return new AvoidBoostersMission();
                case 38:
                    return new ReachDistance();
                case 39:
                    return new ReachDistanceWithoutDamage();
                case 40:
                    return new ScorePointsMission();
                case 41:
                    return new ScorePointsWithoutPowerups();
                case 42:
                    return new ScorePointsWithoutBoosters();
                case 43:
                    return new StayOutOfOuterLanesMission();
                case 44:
                    return new DriveOnOuterLanesMission();
                case 45:
			        return new ChangleLinesMission();
                case 46:
                    return new ConnectToSocialNetwork(_userInfoHolder);
                case 47:
			        return new InviteFriends();
                case 48:
			        return new SendGiftToFriends();
                case 49:
                    var getPlaceMission = new GetPlaceOnScoreboard();
                    // Seeded with the holder's current scoreboard position, so the mission starts
                    // from the present rank rather than waiting for the next event.
                    getPlaceMission.PlayerScoreboardPosition(_userInfoHolder.ScoreboardPosition);
                    return getPlaceMission;
                case 50:
                    return new BeatHighscoreMission();
                case 51:
                    return new CollectDailyPrize();
                case 52:
                    // Gets the current life count twice, through its constructor and through
                    // LivesChanged, both read from the profile at creation.
                    var useAllLivesMission = new UseAllLives(_userInfoHolder.Profile.Lives);
                    useAllLivesMission.LivesChanged(_userInfoHolder.Profile.Lives);
                    return useAllLivesMission;
                default:
                    return null;
            }
        }
    }

    class MissionsConfig
    {
        /// <summary>
        /// Maps a mission id to its description format string. The factory reads it when setting
        /// Format.
        /// </summary>
        public System.Collections.Generic.Dictionary<int, string> Missions;
    }
}
