/*
 * Spawns, moves, draws and resolves the pickups that drop from destroyed enemy vehicles.
 * OnVehicleExploded decides what drops: coins, contest king coins, a random booster, a
 * car-specific X2 booster and a prize that depends on the special vehicle type. AddPowerup
 * launches each drop from the vehicle and registers it. Update advances every pickup, applies
 * collected ones through OnCollected, reports skipped ones and removes both. The set of booster
 * types on the field is shared between spawning and removal, so the random and X2 rolls skip a
 * type whose pickup is still alive. Create must be called before any other method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Play.Powerups;
using BelviRen.Menu;
using BelviRen.Utils;

namespace BelviRen.Play.Powerups
{
	class PowerupManager
	{
		private NodesFactory _nodesFactory;
		private Physics _physics;
		private BoosterFactory _boosterFactory;
		private PlayerVehicle _playerVehicle;
		private Camera _camera;
		private Profile _profile;
		private BoostersConfig _boostersConfig;
		private ToastsSystem _toastsSystem;
		private MenuNodesFactory _menuNodesFactory;
		private ChallengeSystem _challengeSystem;
		private RaceStats _raceStats;
		private EnemiesConfig _enemiesConfig;
		private RivalsHolder _rivalsHolder;
		private IContestsInfoHolder _contestsInfoHolder;
		/// <summary>
		/// Pickups currently in play. Update removes entries by swapping in the last element, so
		/// their order changes over time.
		/// </summary>
		private readonly List<Powerup> _powerups = new List<Powerup>();
		/// <summary>
		/// Booster types that have a live pickup. A type is added on spawn and removed when its
		/// pickup is destroyed in Update or cleared by Destroy.
		/// </summary>
		private readonly HashSet<Booster.Type> _boostersSpawned = new HashSet<Booster.Type>();
		/// <summary>
		/// Seconds of contest time left at or below which king coins stop dropping.
		/// </summary>
		private int _contestStopSpawnThreshold;

		/// <summary>
		/// Returns the live list itself, so callers see every addition, removal and reordering made
		/// here.
		/// </summary>
		public List<Powerup> Powerups
		{
			get { return _powerups; }
		}
		private ContestsConfig _contestsConfig;

		/// <summary>
		/// Both events start with an empty handler, so they can be raised without a null check.
		/// </summary>
		public event Action<Powerup> OnPowerupDestroyed = powerup => { };

		public event Action GasStationPowerUpCollected = () => { };

		/// <summary>
		/// Stores the collaborators. contestsConfig is read immediately, so it must not be null.
		/// </summary>
		public void Create(NodesFactory nodesFactory, MenuNodesFactory menuNodesFactory, Physics physics, BoosterFactory boosterFactory, PlayerVehicle playerVehicle,
    Camera camera, BoostersConfig boostersConfig, Profile profile, ToastsSystem toastsSystem, ChallengeSystem challengeSystem, RaceStats raceStats,
            EnemiesConfig enemiesConfig, RivalsHolder rivalsHolder, IContestsInfoHolder contestsInfoHolder, ContestsConfig contestsConfig)
		{
			_nodesFactory = nodesFactory;
			_menuNodesFactory = menuNodesFactory;
			_physics = physics;
			_boosterFactory = boosterFactory;
			_playerVehicle = playerVehicle;
			_camera = camera;
			_boostersConfig = boostersConfig;
			_profile = profile;
			_toastsSystem = toastsSystem;
			_challengeSystem = challengeSystem;
			_raceStats = raceStats;
			_enemiesConfig = enemiesConfig;
			_rivalsHolder = rivalsHolder;
			_contestsInfoHolder = contestsInfoHolder;
			_contestStopSpawnThreshold = contestsConfig.ContestStopSpawnThreshold;
			_contestsConfig = contestsConfig;
		}

		/// <summary>
		/// Destroys every pickup and forgets spawned booster types without raising
		/// OnPowerupDestroyed, which only Update raises.
		/// </summary>
		public void Destroy()
		{
			for (int i = 0; i < _powerups.Count; ++i)
			{
				Powerup powerup = _powerups[i];
				powerup.Destroy();
			}
			_boostersSpawned.Clear();
			_powerups.Clear();
		}

		public void Update(GameTime time)
		{
			RectangleF frustum = _camera.Frustum;
			// Y + Height is the frustum's far edge in Y, scaled by 0.01 like the other world
			// positions here; a pickup with a larger Y counts as gone from view.
			float maxY = (frustum.Y + frustum.Height) * 0.01f;
			int index = 0;
			while (index < _powerups.Count)
			{
				Powerup powerup = _powerups[index];
				powerup.Update(time);

				if (powerup.IsCollected)
				{
					// The reward and challenge reports are applied before the pickup is destroyed
					// below.
					OnCollected(powerup);
				}

				if (powerup.IsCollected || powerup.Position.Y > maxY)
				{
					if (!powerup.IsCollected)
					{
						OnSkipped(powerup);
					}
					OnPowerupDestroyed(powerup);
					powerup.Destroy();
					// Swap-remove: the last pickup moves into this slot and index is not advanced,
					// so it still gets updated this frame. Example: with [A, B, C] and A removed
					// at index 0, C moves to index 0 and is processed next.
					_powerups[index] = _powerups[_powerups.Count - 1];
					_powerups.RemoveAt(_powerups.Count - 1);

					var boosterPowerup = powerup as BoosterPowerup;
					if (boosterPowerup != null)
					{
						// Frees the type so a later explosion can spawn this booster again.
						_boostersSpawned.Remove(boosterPowerup.BoosterType);
					}
				}
				else
				{
					index++;
				}
			}
		}

		/// <summary>
		/// Reports a pickup that left view uncollected. Coins also report their amount.
		/// </summary>
		private void OnSkipped(Powerup powerup)
		{
			var booster = powerup as BoosterPowerup;
			if (booster != null)
			{
				_challengeSystem.BoosterSkipped(booster.BoosterType);
			}
			else
			{
				_challengeSystem.PowerupSkipped(powerup.PowerupType);
			}

			var coin = powerup as CoinPowerup;
			if (coin != null)
			{
				_challengeSystem.CoinsSkipped(coin.Amount);
			}
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			for (int i = 0; i < _powerups.Count; ++i)
			{
				Powerup powerup = _powerups[i];
				powerup.Draw(time, batcher);
			}
		}

		/// <summary>
		/// Only vehicles carrying a prize drop anything. The drops below are independent, so one
		/// explosion can yield coins, a king coin, a random booster, an X2 booster and a special
		/// prize together.
		/// </summary>
		public void OnVehicleExploded(EnemyVehicle vehicle)
		{
			if (!vehicle.HasPrize)
			{
				return;
			}
			EnemiesConfig.EnemyParams enemyParams = vehicle.Params;


			// Coins is indexed by amount type: {3, 1} spawns three coins of type 0 and one of type
			// 1.
			CreateAnyCoinPowerUp(enemyParams.Coins, vehicle, () => new CoinPowerup());

			var contestInfo = _contestsInfoHolder.RunningContestInfo;
		    var contestInitialized = _contestsInfoHolder.IsContestRunningAndInitialized();
		    if (contestInfo != null)
		    {
		        // Contest coins stop spawning once the time left falls to the threshold or below,
		        // while the contest is not yet initialized, and when their scene is absent.
		        if (contestInfo.LeftTime.TotalSeconds > _contestStopSpawnThreshold && contestInitialized && _nodesFactory.HasKingCoin)
		        {
		            // Without per-enemy chances, one candidate king coin of amount type 0 is
		            // tried.
		            var chances = enemyParams.KingCoins ?? new[] { 1, 0, 0 };
		            CreateKingCoinPowerUp(chances, vehicle, () => new KingCoinPowerUp());
		        }
		    }
            
			// This roll is reused below for the gas station chance.
			int randomPercent = GetRandomPercent();
			if (randomPercent <= enemyParams.BoosterChance)
			{
				// Candidates are booster types 0 to 3, minus those the player vehicle blocks and
				// those with a live pickup. If every type is excluded, nothing drops.
				List<Booster.Type> availableForSpawn =
					Enumerable.Range(0, 4).Select(i => (Booster.Type)i).Where(
						x => !_playerVehicle.HasBlockingBooster(x) && !_boostersSpawned.Contains(x)).ToList();

				if (availableForSpawn.Count > 0)
				{
					Booster.Type booster = availableForSpawn[RandomGenerator.Next(0, availableForSpawn.Count)];

					// A debug setting other than Count overrides the random choice.
					if (DebugParams.Instance.ForcePowerup != Booster.Type.Count)
					{
						booster = DebugParams.Instance.ForcePowerup;
					}

					var powerUp = new BoosterPowerup();
					powerUp.Create(_nodesFactory, _physics, booster);
					_boostersSpawned.Add(booster);
					AddPowerup(powerUp, vehicle);
				}
			}

			// A separate roll, taken from the player's car parameters, can add an X2 pickup. It
			// applies only when the vehicle does not block X2 and no X2 pickup is alive.
			int? x2BoosterChance = _playerVehicle.InitalCarParams.X2BoosterChance;
			if (x2BoosterChance != null && !_playerVehicle.HasBlockingBooster(Booster.Type.X2) &&
			    !_boostersSpawned.Contains(Booster.Type.X2))
			{
				int? charX2Chance = _playerVehicle.InitalCarParams.X2BoosterChance;
				if (charX2Chance != null && GetRandomPercent() <= charX2Chance)
				{
					BoosterPowerup powerUp = new BoosterPowerup();
					powerUp.Create(_nodesFactory, _physics, Booster.Type.X2);
					_boostersSpawned.Add(Booster.Type.X2);
					AddPowerup(powerUp, vehicle);
				}
			}

			var specialVehicle = vehicle as SpecialEnemyVehicle;
			if (specialVehicle == null)
			{
				return;
			}
			int powerUpCount = specialVehicle.SpecialParams.SpecialBoosterCount;
			// The chain tests the vehicle type in order and acts on the first match only.
			if (specialVehicle is ShieldedVanEnemyVehicle)
			{
				for (int i = 0; i < powerUpCount; i++)
				{
					var repairKitPowerUp = new RepairKitPowerUp();
					// Repair strength grows with the profile level: HitsToRepair 3,
					// IncreaseByLevel 2 and level 4 give 3 + 2 * 3 = 9 hits.
					int powerUpHits = _boostersConfig.RepairKit.HitsToRepair +
						_boostersConfig.RepairKit.IncreaseByLevel * (_profile.RepairKitLevel - 1);
					repairKitPowerUp.Create(_nodesFactory, _physics, powerUpHits);
					AddPowerup(repairKitPowerUp, vehicle);
				}
			}
			else if (specialVehicle is RivalVehicle)
			{
				var rivalVehicle = specialVehicle as RivalVehicle;
				if (rivalVehicle != null)
				{
					// A positive BotId marks a bot rival. Any other value gets the player-rival
					// pickup, which also needs the menu node factory.
					if (rivalVehicle.Rival.BotId > 0)
					{
						var rivalPowerUp = new RivalPowerUp();
						rivalPowerUp.Create(_nodesFactory, _physics, rivalVehicle.Rival);
						AddPowerup(rivalPowerUp, vehicle);
						
					}
					else
					{
						var playerRivalPowerUp = new PlayerRivalPowerUp();
						playerRivalPowerUp.Create(_nodesFactory, _menuNodesFactory, _physics, rivalVehicle.Rival);
						AddPowerup(playerRivalPowerUp, vehicle);
						
					}
				}
			}
			else if (specialVehicle is SimpleTankEnemyVehicle)
			{
				var tank = specialVehicle as SimpleTankEnemyVehicle;
				if (tank != null) 
				{
					for (int i = 0; i < powerUpCount; i++)
					{
						var spinPowerUp = new SpinPowerUp();
						spinPowerUp.Create(_nodesFactory, _physics);
						AddPowerup(spinPowerUp, vehicle);
					}
				}
			}
			else if (specialVehicle is DailyDrone)
			{
			    var powerUp = new KeyPowerUp();
			    powerUp.Create(_nodesFactory, _physics);
			    AddPowerup(powerUp, vehicle);
			}
			else if (specialVehicle is GasTruckEnemyVehicle)
			{
				// Spawns only when the race stats record no spawned gas station and no gas station
				// booster. The check reuses randomPercent from the booster roll with a strict
				// less-than.
				if (!_raceStats.GasStationSpawned && !_raceStats.AnyGasStationBooster)
				{
					if (randomPercent < _enemiesConfig.GasStationChance)
					{
						var powerUp = new GasStationPowerup();
						powerUp.Create(_nodesFactory, _physics);
						AddPowerup(powerUp, vehicle);
					}
				}
			}
		}

		/// <summary>
		/// Maps a uniform draw to 0..99: int(d * 100) is 0..99, adding one gives 1..100, and % 100
		/// turns 100 into 0. Example: d = 0.425 gives 42 + 1 = 43.
		/// </summary>
		private int GetRandomPercent()
		{
			return (1 + (int)(RandomGenerator.GetDouble() * 100)) % 100;
		}

		/// <summary>
		/// Places the pickup at the vehicle, gives it a base velocity that scrolls with the
		/// player's speed, and kicks it in a random direction with length 4 and a non-positive Y.
		/// </summary>
		private void AddPowerup(Powerup powerup, Vehicle vehicle)
		{
			powerup.Position = vehicle.Position;
			// x lies in [-0.5, 0.5) and y in [0, 1). Example: x 0.3 and y 0.4 give length 0.5 and
			// impulse (0.6, -0.8) * 4 = (2.4, -3.2).
			float x = (float)RandomGenerator.GetDouble() - 0.5f;
			float y = (float)RandomGenerator.GetDouble();
			var impulse = new Vector2D(x, -y);
			float length = impulse.Length();
			if (length < 0.001f)
			{
				// A near-zero vector keeps its own length, so the kick becomes tiny rather than
				// infinite.
				length = 1.0f; //avoid div by zero
			}
				
			float invLength = 1.0f / length;
			impulse.X *= invLength;
			impulse.Y *= invLength;
			powerup.Init(new Vector2D(0, -_playerVehicle.TotalSpeed), impulse * 4.0f);
			_powerups.Add(powerup);

			_challengeSystem.PowerUpSpawned(powerup.PowerupType);

		}

		/// <summary>
		/// Reports the collection first, then applies the reward chosen by the pickup's runtime
		/// type.
		/// </summary>
		private void OnCollected(Powerup powerup)
		{
			if (powerup is BoosterPowerup)
			{
				_challengeSystem.BoosterCollected(((BoosterPowerup)powerup).BoosterType);
			}
			else
			{
				_challengeSystem.PowerupCollected(powerup.PowerupType);
			}

			var gasStationPowerup = powerup as GasStationPowerup;
			if (gasStationPowerup != null)
			{
				GasStationPowerUpCollected();
			} 
			// King coins are also CoinPowerup. This test must come before the plain coin test, or
			// king coins would be counted as ordinary coins.
			if (powerup is KingCoinPowerUp)
            {
				CoinCollected(powerup as CoinPowerup, _challengeSystem.KingCoinsCollected);

            }
			else
			{
				var coin = powerup as CoinPowerup;
				if (coin != null)
				{
					CoinCollected(coin, _challengeSystem.CoinsCollected);
				}
				else
				{
					GameSounds.PlayItem();
					var boosterPowerup = powerup as BoosterPowerup;
					if (boosterPowerup != null)
					{
						Booster.Type boosterType = boosterPowerup.BoosterType;
						Booster duplicate = _playerVehicle.FindBooster(boosterType);
						// Picking up a booster that is already active extends it rather than
						// stacking a second instance.
						if (duplicate != null)
						{
							duplicate.Prolong();
						}
						else
						{
							Booster booster = _boosterFactory.Create(boosterType, _playerVehicle);
							_playerVehicle.ApplyBooster(booster);
						}
					}
					else
					{
						var repairKitPowerUp = powerup as RepairKitPowerUp;
						if (repairKitPowerUp != null)
						{
							// A repair kit collected after the player vehicle is no longer alive
							// is consumed without effect.
							if (_playerVehicle.IsAlive)
							{
								_playerVehicle.AddHits(repairKitPowerUp.Hits);
							}
						}
						else
						{
							var rivalPowerUp = powerup as RivalPowerUp;

							if (rivalPowerUp != null)
							{
									_toastsSystem.ShowRivalCollected(rivalPowerUp.Rival.BotId, rivalPowerUp.Rival.SocialId, rivalPowerUp.Rival.Icon);
									_rivalsHolder.Add(rivalPowerUp.Rival);
							}
							else
							{
								var playerRivalPowerUp = powerup as PlayerRivalPowerUp;
								if (playerRivalPowerUp != null)
								{
									_challengeSystem.RivalPlayersCollected();
									_toastsSystem.ShowRivalCollected(playerRivalPowerUp.Rival.BotId, playerRivalPowerUp.Rival.SocialId, playerRivalPowerUp.Rival.Icon);
									_rivalsHolder.Add(playerRivalPowerUp.Rival);
								}
								else
								{
									var spinPowerUp = powerup as SpinPowerUp;
									if (spinPowerUp != null)
									{
										_profile.FreeSpins++;
									}
									else
									{
										var keyPowerUp = powerup as KeyPowerUp;
										if (keyPowerUp != null)
										{
											_profile.DailyPrize.IncreaseKeysCount();
										}
									}
								}
							}
						}
					}
				}
			}
		}

	    /// <summary>
	    /// Spawns anyCoinsArray[i] coins of amount type i, with coinCreator supplying the concrete
	    /// coin class.
	    /// </summary>
	    private void CreateAnyCoinPowerUp<TCoinType>(int[] anyCoinsArray, EnemyVehicle vehicle, Func<TCoinType> coinCreator) where TCoinType : CoinPowerup
	    {
	        for (int i = 0; i < anyCoinsArray.Length; ++i)
	        {
	            int count = anyCoinsArray[i];
	            for (int j = 0; j < count; ++j)
	            {
	                TCoinType powerUp = coinCreator();
	                powerUp.Create(_nodesFactory, _physics, (CoinPowerup.AmountType)i);
	                AddPowerup(powerUp, vehicle);
	            }
	        }
	    }

	    /// <summary>
	    /// Works like CreateAnyCoinPowerUp, but each candidate coin must pass a roll. When the
	    /// probability map has the same length, a draw in [0, 100) above map[i] skips that coin.
	    /// Example: map[0] 30 with draw 72.5 skips; draw 12 spawns. When the lengths differ, every
	    /// candidate spawns.
	    /// </summary>
	    private void CreateKingCoinPowerUp<TCoinType>(int[] anyCoinsArray, EnemyVehicle vehicle, Func<TCoinType> coinCreator) where TCoinType : CoinPowerup
	    {
	        for (int i = 0; i < anyCoinsArray.Length; ++i)
	        {
	            int count = anyCoinsArray[i];
	            for (int j = 0; j < count; ++j)
	            {
	                var rng = RandomGenerator.GetDouble() * 100;
	                // The car's own chances take precedence over the contest config.
	                int[] probabilityMap = this._playerVehicle.InitalCarParams.KingCoinsChances ?? _contestsConfig.KingCoinsProbability;
                    if (probabilityMap.Length == anyCoinsArray.Length && rng > probabilityMap[i]) continue;
	                TCoinType powerUp = coinCreator();
	                powerUp.Create(_nodesFactory, _physics, (CoinPowerup.AmountType)i);
	                AddPowerup(powerUp, vehicle);
	            }
	        }
	    }

	    /// <summary>
	    /// Coins worth more than one play the nitro sound. The amount then goes to the challenge
	    /// counter passed in.
	    /// </summary>
	    private void CoinCollected(CoinPowerup coin, Action<int> collectCoin)
	    {
	        if (coin.Amount > 1)
	        {
	            GameSounds.PlayNitroCoin();
	        }
	        else
	        {
	            GameSounds.PlayItem();
	        }

	        collectCoin(coin.Amount);
	    }
	}
}
