/*
 * Builds boosters by type from configuration, the player's upgrade levels and shared game
 * services. The first Create overload must run once to store the physics world, node factory,
 * managers, config, profile and vehicle. The second overload then constructs the concrete booster,
 * initialises it with the matching config section and level, and stamps it with the current
 * duration multiplier. Super variants reuse the config and level of their simple counterpart.
 */
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;
using AdditionalBoosterTypes = BelviRen.Play.Boosters.GasStationBoosters;

namespace BelviRen.Play.Boosters
{
    internal class BoosterFactory
    {
        private NodesFactory _nodesFactory;
        private ObstaclesManager _obstaclesManager;
        private PowerupManager _powerupManager;
        private Profile _profile;
        private PlayerVehicle _playerVehicle;
        private BoostersConfig _boostersConfig;
        private Physics _physics;
        /// <summary>
        /// Applied to each booster as it is created; changing it does not affect boosters already
        /// made.
        /// </summary>
        private float _boosterDurationMultiplier = 1.0f;

        public BoosterFactory()
        {
        }

        public void Create(Physics physics, NodesFactory nodesFactory, ObstaclesManager obstaclesManager, PowerupManager powerupManager, BoostersConfig boostersConfig, Profile profile, PlayerVehicle playerVehicle)
        {
            _nodesFactory = nodesFactory;
            _obstaclesManager = obstaclesManager;
            _powerupManager = powerupManager;
            _boostersConfig = boostersConfig;
            _profile = profile;
            _playerVehicle = playerVehicle;
            _physics = physics;
        }

        public Booster Create(Booster.Type type, PlayerVehicle playerVehicle)
        {
            var booster = CreateImpl(type);

            booster.SetDurationMultiplier(_boosterDurationMultiplier);
            // The stored vehicle is replaced only after CreateImpl has run, so the vehicle passed
            // here goes to magnet boosters built by later calls.
            _playerVehicle = playerVehicle;

            return booster;
        }

        private Booster CreateImpl(Booster.Type type)
        {
            // Each case pairs a concrete class with a config section and a profile level.
            // Doubleshot builds FirePowerBooster, X2 builds DoubleScoreBooster, and the four super
            // types build the GasStationBoosters classes. Count has no case and gives null.
            switch (type)
            {
                case Booster.Type.Nitro:
                {
                    var booster = new NitroBooster();
                    booster.Create(_boostersConfig.Nitro, _profile.NitroLevel, _nodesFactory, _obstaclesManager);
                    return booster;
                }

                case Booster.Type.Magnet:
                {
                    var booster = new MagnetBooster();
                    // Magnet variants also need the physics world for their sensor body and the
                    // powerup manager to track captured powerups.
                    booster.Create(_physics, _boostersConfig.Magnet, _profile.MagnetLevel, _nodesFactory, _powerupManager, _playerVehicle);
                    return booster;
                }

                case Booster.Type.Doubleshot:
                {
                    var booster = new FirePowerBooster();
                    booster.Create(_boostersConfig.FirePower, _profile.FirePowerLevel, _nodesFactory);
                    return booster;
                }

                case Booster.Type.X2:
                {
                    var booster = new DoubleScoreBooster();
                    booster.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return booster;
                }

                case Booster.Type.SuperNitro:
                {
                    var booster = new AdditionalBoosterTypes.SuperNitroBooster();
                    booster.Create(_boostersConfig.Nitro, _profile.NitroLevel, _nodesFactory, _obstaclesManager);
                    return booster;
                }

                case Booster.Type.FirePower:
                {
                    var booster = new AdditionalBoosterTypes.SuperFirePowerBooster();
                    booster.Create(_boostersConfig.FirePower, _profile.FirePowerLevel, _nodesFactory);
                    return booster;
                }

                case Booster.Type.MegaMagnet:
                {
                    var booster = new AdditionalBoosterTypes.MegaMagnetBooster();
                    booster.Create(_physics, _boostersConfig.Magnet, _profile.MagnetLevel, _nodesFactory, _powerupManager, _playerVehicle);
                    return booster;
                }

                case Booster.Type.ExtraKillScore:
                {
                    var booster = new AdditionalBoosterTypes.ExtraDoubleScoreBooster();
                    booster.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return booster;
                }
                // StartX2 also uses the double-score config and level, but with its own class.
                case Booster.Type.StartX2:
                {
                    var booster = new StartDoubleScoreBooster();
                    booster.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return booster;
                }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Affects only boosters created after this call.
        /// </summary>
        public void SetBoosterDurationMultiplier(float multiplier)
        {
            _boosterDurationMultiplier = multiplier;
        }
    }
}
