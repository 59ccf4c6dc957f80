/*
 * Builds a mission from its numeric id. A switch maps each id to a concrete mission class and its
 * constructor arguments, and the id and a description format from the configuration are then
 * attached. Several ids reuse one class with a different booster or enemy type, or with the
 * one-game flag flipped. For example, ids 2 and 12 are both Nitro collection missions, but the
 * second must finish within a single race. Social missions receive the user-info holder given to
 * the constructor, and two of them are seeded with current player data right away.
 */
using System;
using BelviRen.Challenge.Missions;

namespace BelviRen.Challenge
{
	class MissionFactory
	{
		private readonly Social.Services.IUserInfoHolder _userInfoHolder;
		public MissionFactory(Social.Services.IUserInfoHolder userInfoHolder)
		{
			_userInfoHolder = userInfoHolder;
		}

		/// <summary>
		/// Returns null for an id with no case; otherwise Id and Format are always set.
		/// config.Missions must not be null, since TryGetValue is called on it. Target is not set
		/// here.
		/// </summary>
		public Mission Create(int id, MissionsConfig config)
		{
			var mission = CreateInternal(id);

			if (mission != null)
			{
				mission.Id = id;
				string format;
				if (config.Missions.TryGetValue(id, out format))
				{
					mission.Format = format;
				}
				else
				{
					// Fallback when the config lacks the id, so id 7 gives "Mission #7". This text
					// has no {0}, so Description shows no target.
					mission.Format = String.Format("Mission #{0}", id);
				}
			}

			return mission;
		}

		private Mission CreateInternal(int id)
		{
			// The id is the only key, so changing which case an id falls into changes what that id
			// builds.
			switch (id)
			{
				case 1: return new CollectCoinsMission(false);
				case 2: return new CollectBoosterMission(Play.Boosters.Booster.Type.Nitro, false);
				case 3: return new CollectBoosterMission(Play.Boosters.Booster.Type.Magnet, false);
				case 4: return new CollectBoosterMission(Play.Boosters.Booster.Type.X2, false);
				case 5: return new CollectBoosterMission(Play.Boosters.Booster.Type.Doubleshot, false);
				case 6: return new CollectRepairKitMission(false);
				case 7: return new CollectCoinsMissionWithBooster(false, Play.Boosters.Booster.Type.Magnet);
				case 8: return new CollectCoinsMissionWithBooster(false, Play.Boosters.Booster.Type.Nitro);
				case 9: return new CollectAllCoinsMission();
				case 10: return new CollectCoinsMission(true);
				case 11: return new CollectBoosterMission(Play.Boosters.Booster.Type.Doubleshot, true);
				case 12: return new CollectBoosterMission(Play.Boosters.Booster.Type.Nitro, true);
				case 13: return new CollectBoosterMission(Play.Boosters.Booster.Type.Magnet, true);
				case 14: return new CollectBoosterMission(Play.Boosters.Booster.Type.X2, true);
				case 15: return new CollectRepairKitMission(true);
				case 16: return new HaveAllPowerUpsMission();
				case 17: return new KillEnemiesMission(false);
				case 18: return new KillEnemiesWithBoosterMission(false, Play.Boosters.Booster.Type.Doubleshot);
				case 19: return new KillAllEnemiesMission();
				case 20: return new KillEnemyMission(Play.Obstacles.EnemyVehicle.Type.ShieldedVan, false);
				case 21: return new KillEnemyMission(Play.Obstacles.EnemyVehicle.Type.ShootingJeep, false);
				case 22: return new KillEnemyMission(Play.Obstacles.EnemyVehicle.Type.GasTruck, false);
				case 23: return new KillEnemyMission(Play.Obstacles.EnemyVehicle.Type.Tank, false);
				case 24: return new KillEnemiesWithGusTruckMission(false);
				case 25: return new CrashInRocketsMission(false);
				case 26: return new CrashInObstaclesMission(false);
				case 27: return new BumpEnemiesMission(false);
				case 28: return new SideSwipeEnemiesMission(false);
				case 29: return new SideSwipeObstaclesMission(false);
				case 30: return new DieInFirstSecondsMission();
				case 31: return new SideSwipeEnemiesMission(true);
				case 32: return new SideSwipeObstaclesMission(true);
				case 33: return new KillEnemiesMission(true);
				case 34: return new AvoidRocketsMission(false);
				case 35: return new AvoidObstaclesMission(false);
				case 36: return new AvoidCoinsMission();
				case 37: return new AvoidBoostersMission();
				case 38: return new ReachDistance();
				case 39: return new ReachDistanceWithoutDamage();
				case 40: return new ScorePointsMission();
				case 41: return new ScorePointsWithoutPowerups();
				case 42: return new ScorePointsWithoutBoosters();
				case 43: return new StayOutOfOuterLanesMission();
				case 44: return new DriveOnOuterLanesMission();
				case 45: return new ChangleLinesMission();

				case 46: return new Missions.Social.ConnectToSocialNetwork(_userInfoHolder);
				case 47: return new Missions.Social.InviteFriends();
				case 48: return new Missions.Social.SendGiftToFriends();

				case 49: 
					{
						var social = new Missions.Social.GetPlaceOnScoreboard();
						// Pushes the current scoreboard position right after construction, so the
						// mission can check it without waiting for a later position report.
						social.PlayerScoreboardPosition(_userInfoHolder.ScoreboardPosition);
						return social;
					}
				case 50: return new Missions.Social.BeatHighscoreMission();
				case 51: return new Missions.Social.CollectDailyPrize();

				case 52:
					{
						// Target starts at the current lives, and this LivesChanged call with the
						// same count leaves Current at 0.
						var social = new Missions.Social.UseAllLives(_userInfoHolder.Profile.Lives);
						social.LivesChanged(_userInfoHolder.Profile.Lives);
						return social;
					}
			}

			// Reached for any id outside 1 to 52.
			return null;
		}
	}
}
