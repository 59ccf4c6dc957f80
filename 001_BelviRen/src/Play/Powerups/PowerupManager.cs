/*
 * Spawns, moves and retires the pickups that fall out of destroyed enemy vehicles during a race.
 * Create stores the shared services. OnVehicleExploded builds coin, booster and type-specific
 * pickups and passes each to AddPowerup, which places it at the wreck with a random burst and
 * reports the spawn to the challenge system. Update advances every pickup each frame: collected
 * ones are rewarded through OnCollected, and ones that fell past the camera are reported through
 * OnSkipped; both kinds are then destroyed and dropped. Draw renders the live list, and Destroy
 * tears it down.
 */
using System;
using System.Collections.Generic;
using Pulse.Graphics.Batching;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Menu;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Utils;
using Pulse;

namespace BelviRen.Play.Powerups
{
	class PowerupManager
	{
		/// <summary>
		/// Live pickups in no fixed order, because Update removes entries by swapping the last one
		/// into the gap.
		/// </summary>
		private readonly List< Powerup > _powerups = new List<Powerup>();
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
		/// <summary>
		/// Raised from OnCollected when a gas station pickup is taken. It starts with an empty
		/// handler, so it can be invoked without a null check.
		/// </summary>
		public event Action GasStationPowerUpCollected = () => { };

		public List<Powerup> Powerups => _powerups;

		/// <summary>
		/// Must run before any other member, since every other method reads these references.
		/// </summary>
		public void Create(NodesFactory nodesFactory, MenuNodesFactory menuNodesFactory, Physics physics,
			BoosterFactory boosterFactory, PlayerVehicle playerVehicle, Camera camera, BoostersConfig boostersConfig,
			Profile profile, ToastsSystem toastsSystem, ChallengeSystem challengeSystem, RaceStats raceStats, EnemiesConfig enemiesConfig, RivalsHolder rivalsHolder)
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
		}

		private void OnBragBtnClicked(string socialId)
		{
			_rivalsHolder.Remove(socialId);
		}

		public void Destroy()
		{
			for (var i = 0; i < _powerups.Count; ++i)
			{
				var powerup = _powerups[i];
				powerup.Destroy();
			}

			_powerups.Clear();
		}

		public void Update(GameTime time)
		{
			var frustum = _camera.Frustum;
			// Bottom edge of the camera frustum (Y + Height), scaled by 0.01. A pickup whose
			// Position.Y is larger than this counts as left behind.
			var bound = (frustum.Y + frustum.Height) * 0.01f;

			for (var i = 0; i < _powerups.Count;)
			{
				var powerup = _powerups[i];
				powerup.Update(time);

				if (powerup.IsCollected)
					OnCollected(powerup);

				// A collected pickup is destroyed in the same frame it is rewarded. An uncollected
				// one past the bound is reported as skipped first.
				if (powerup.IsCollected || powerup.Position.Y > bound)
				{
					if (!powerup.IsCollected) OnSkipped(powerup);
					powerup.Destroy();

					// Swap-remove: the last element fills slot i and i is not advanced, so the
					// moved pickup is still updated this frame. With [A, B, C] and A removed, the
					// list becomes [C, B] and C is checked next.
					_powerups[i] = _powerups[_powerups.Count - 1];
					_powerups.RemoveAt(_powerups.Count - 1);
				}
				else
				{
					++i;
				}
			}
		}

		/// <summary>
		/// Reports a missed pickup. Boosters are reported by booster type and everything else by
		/// powerup type; coins are also reported by amount.
		/// </summary>
		void OnSkipped(Powerup powerup)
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

			var coinPowerup = powerup as CoinPowerup;
			if (coinPowerup != null)
			{
				_challengeSystem.CoinsSkipped(coinPowerup.Amount);
			}
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			for (var i = 0; i < _powerups.Count; ++i)
			{
				var powerup = _powerups[i];
				powerup.Draw(time, batcher);
			}
		}

		/// <summary>
		/// Only prize-carrying vehicles drop anything. Coins, then a possible random booster, then
		/// at most one vehicle-specific pickup are spawned, in that order.
		/// </summary>
		public void OnVehicleExploded(EnemyVehicle vehicle)
		{
			if (!vehicle.HasPrize)
			{
				return;
			}

			var enemy = vehicle.Params;

			// Coins holds a count per coin size, and the index is cast to CoinPowerup.AmountType.
			// Coins = {3, 1} yields three pickups of the first amount type and one of the second.
			for (var index = 0; index < enemy.Coins.Length; index++)
			{
				var count = enemy.Coins[index];
				for (var i = 0; i < count; ++i)
				{
					var coinPowerup = new CoinPowerup();
					coinPowerup.Create(_nodesFactory, _physics, (CoinPowerup.AmountType) index);
					AddPowerup(coinPowerup, vehicle);
				}
			}

			// One roll per wreck, used for the booster and reused for the gas station. A draw of
			// 0.25 gives (int)26.0 % 100 = 26; a draw of 0.995 gives 100 % 100 = 0.
			var chance = (int) (RandomGenerator.GetDouble()*100f + 1.0) %100;
			if (chance <= enemy.BoosterChance)
			{
			    var booster = new BoosterPowerup();

			    // While the player already has a Nitro or SuperNitro booster, a draw of plain
			    // Nitro is redrawn until another type comes up.
			    bool skipNitro = _playerVehicle.HasBooster(Booster.Type.Nitro) || _playerVehicle.HasBooster(Booster.Type.SuperNitro);
			    Booster.Type boosterType;
			    do
			    {
			        boosterType = (Booster.Type) RandomGenerator.Next(0, 4);
			    } while (skipNitro && boosterType == Booster.Type.Nitro);

                // Debug override: any value other than Booster.Type.Count replaces the random
                // pick, even a Nitro that the loop excluded.
                if (DebugParams.Instance.ForcePowerup != Booster.Type.Count)
                {
                    boosterType = DebugParams.Instance.ForcePowerup;
                }

                booster.Create(_nodesFactory, _physics, boosterType);
                AddPowerup(booster, vehicle);
			}

			var shieldedVan = vehicle as ShieldedVanEnemyVehicle;
			if (shieldedVan != null)
			{
				var pickups = shieldedVan.SpecialParams.SpecialBoosterCount;

				for (var i = 0; i < pickups; ++i)
				{
					var kit = new RepairKitPowerUp();
					// Hits granted grow with the profile's repair kit level. With HitsToRepair 5,
					// IncreaseByLevel 2 and level 3, the kit gives 5 + 2 * 2 = 9.
					var armor = _boostersConfig.RepairKit.HitsToRepair + _boostersConfig.RepairKit.IncreaseByLevel * (_profile.RepairKitLevel - 1);
					kit.Create(_nodesFactory, _physics, armor);
					AddPowerup(kit, vehicle);
				}
			}
			else
			{
				var rivalVehicle = vehicle as RivalVehicle;
				if (rivalVehicle != null)
				{
					// Rivals with a positive BotId drop a RivalPowerUp. Others drop a
					// PlayerRivalPowerUp, which also needs the menu factory.
					if (rivalVehicle.Rival.BotId > 0)
					{
						var powerup = new RivalPowerUp();
						powerup.Create(_nodesFactory, _physics, rivalVehicle.Rival);
						AddPowerup(powerup, vehicle);
					}
					else
					{
						var powerup = new PlayerRivalPowerUp();
						powerup.Create(_nodesFactory, _menuNodesFactory, _physics, rivalVehicle.Rival);
						AddPowerup(powerup, vehicle);
					}
				}
				else
				{
					var simpleTankVehicle = vehicle as SimpleTankEnemyVehicle;
					if (simpleTankVehicle != null)
					{
						var powerup = new SpinPowerUp();
						powerup.Create(_nodesFactory, _physics);
						AddPowerup(powerup, vehicle);
					}
					else
					{
						if (vehicle is DailyDrone)
						{
							var powerup = new KeyPowerUp();
							powerup.Create(_nodesFactory, _physics);
							AddPowerup(powerup, vehicle);
						}
						else
						{
							// At most one gas station per race: none may have spawned yet and no
							// gas station booster may be active. Because the booster roll is
							// reused here, this drop depends on that same number.
							if (!_raceStats.GasStationSpawned && !_raceStats.AnyGasStationBooster && vehicle is GasTruckEnemyVehicle && chance < _enemiesConfig.GasStationChance)
							{
								var powerup = new GasStationPowerup();
								powerup.Create(_nodesFactory, _physics);
								AddPowerup(powerup, vehicle);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Places the pickup at the wreck and launches it in a random unit direction whose Y is
		/// never positive. Draws of 0.8 and 0.4 give (0.3, -0.4) with length 0.5, the unit vector
		/// (0.6, -0.8), and an impulse of (2.4, -3.2).
		/// </summary>
		private void AddPowerup(Powerup powerup, Vehicle vehicle)
		{
			powerup.Position = vehicle.Position;
			var vx = (float)RandomGenerator.GetDouble() - 0.5f;
			var vy = (float)RandomGenerator.GetDouble();

			var dir = new Vector2D(vx, -vy);
			var lenght = dir.Length();
			// A near-zero vector is divided by 1 and left unscaled, so there is no division by a
			// tiny length.
			if (lenght < 0.001f)
			{
				lenght = 1;
			}

			float inv = 1f/lenght;
			dir.X *= inv;
			dir.Y *= inv;

			// The first vector is the negated player total speed along Y; the second is the unit
			// direction times 4.
			powerup.Init(new Vector2D(0, -_playerVehicle.TotalSpeed), dir*4);
			_powerups.Add(powerup);
			_challengeSystem.PowerUpSpawned(powerup.PowerupType);
		}

		/// <summary>
		/// Reports the collection to the challenge system, then applies the reward. Coins pick a
		/// sound by amount. Every other pickup plays the item sound and then dispatches on its
		/// concrete type.
		/// </summary>
		void OnCollected(Powerup powerup)
		{
			var boosterPowerUp = powerup as BoosterPowerup;
			if (boosterPowerUp != null)
			{
				_challengeSystem.BoosterCollected(boosterPowerUp.BoosterType);
			}
			else
			{
				_challengeSystem.PowerupCollected(powerup.PowerupType);
			}

			var gasStation = powerup as GasStationPowerup;
			if (gasStation != null)
			{
				GasStationPowerUpCollected();
			}

			var coin = powerup as CoinPowerup;
			if (coin != null)
			{
				// Coin amounts above 1 get the nitro coin sound.
				if (coin.Amount > 1)
				{
					GameSounds.PlayNitroCoin();
				}
				else
				{
					GameSounds.PlayItem();
				}

				_challengeSystem.CoinsCollected(coin.Amount);
			}
			else
			{
				GameSounds.PlayItem();

				if (boosterPowerUp != null)
				{
					var type = boosterPowerUp.BoosterType;
					var booster = _playerVehicle.FindBooster(type);
					// A booster of the same type already on the vehicle is prolonged rather than
					// applied a second time.
					if (booster != null)
					{
						booster.Prolong();
					}
					else
					{
						var finderBooster = _boosterFactory.Create(type, _playerVehicle);
						_playerVehicle.ApplyBooster(finderBooster);
					}
				}
				else
				{
					var kitPowerUp = powerup as RepairKitPowerUp;
					if (kitPowerUp != null)
					{
						// A repair kit collected after the vehicle has died adds no hits.
						if (_playerVehicle.IsAlive)
						{
							_playerVehicle.AddHits(kitPowerUp.Hits);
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
								var spin = powerup as SpinPowerUp;
								if (spin != null)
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
}
