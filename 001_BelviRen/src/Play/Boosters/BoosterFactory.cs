/*
 * Builds boosters by type, giving each its config section, the player's upgrade level from
 * Profile, and the managers it acts on. The six-argument Create must run once to store these
 * dependencies. Create(type, vehicle) then builds the booster through CreateImpl and applies the
 * stored duration multiplier. SetBoosterDurationMultiplier affects only boosters created after it
 * is called.
 */
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Powerups;
using System;

namespace BelviRen.Play.Boosters
{
    class BoosterFactory
    {
        private NodesFactory _nodesFactory;
        private ObstaclesManager _obstaclesManager;
        private PowerupManager _powerupManager;
        private Profile _profile;
        private PlayerVehicle _playerVehicle;
        private BoostersConfig _boostersConfig;

        public void Create(NodesFactory nodesFactory, ObstaclesManager obstaclesManager, PowerupManager powerupManager, BoostersConfig boostersConfig, Profile profile, PlayerVehicle playerVehicle)
        {
            _nodesFactory = nodesFactory;
            _obstaclesManager = obstaclesManager;
            _powerupManager = powerupManager;
            _boostersConfig = boostersConfig;
            _profile = profile;
            _playerVehicle = playerVehicle;
        }

        /// <summary>
        /// type must not be Count or an unlisted value: CreateImpl returns null for those and the
        /// result is used without a check.
        /// </summary>
        public Booster Create(Booster.Type type, PlayerVehicle playerVehicle)
        {
            var booster = CreateImpl(type);
            booster.SetDurationMultiplier(_boosterDurationMultiplier);
            _playerVehicle = playerVehicle;
            return booster;
        }

        Booster CreateImpl(Booster.Type type)
        {
            // Super and extra variants reuse the basic type's config section and level, e.g.
            // SuperNitro reads the Nitro settings and NitroLevel; their own overrides then double
            // the result.
            switch (type)
            {
                case Booster.Type.Nitro:
                    var nitro = new NitroBooster();
                    // Nitro gets the obstacles manager so it can kill the obstacles it overlaps.
                    nitro.Create(_boostersConfig.Nitro, _profile.NitroLevel, _nodesFactory, _obstaclesManager);
                    return nitro;
                case Booster.Type.Magnet:
                    var magnet = new MagnetBooster();
                    // Magnet gets the powerup manager to pull powerups, and the vehicle for its
                    // radius multiplier and velocity.
                    magnet.Create(_boostersConfig.Magnet, _profile.MagnetLevel, _nodesFactory, _powerupManager, _playerVehicle);
                    return magnet;
                case Booster.Type.Doubleshot:
                    var firepower = new FirePowerBooster();
                    // Double shot needs only its duration settings and the node factory.
                    firepower.Create(_boostersConfig.FirePower, _profile.FirePowerLevel, _nodesFactory);
                    return firepower;
                case Booster.Type.X2:
                    var doublescore = new DoubleScoreBooster();
                    doublescore.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return doublescore;
                case Booster.Type.SuperNitro:
                    var superNitro = new GasStationBoosters.SuperNitroBooster();
                    superNitro.Create(_boostersConfig.Nitro, _profile.NitroLevel, _nodesFactory, _obstaclesManager);
                    return superNitro;
                case Booster.Type.SuperDoubleshot:
                    var superFirepower = new GasStationBoosters.SuperFirePowerBooster();
                    superFirepower.Create(_boostersConfig.FirePower, _profile.FirePowerLevel, _nodesFactory);
                    return superFirepower;
                case Booster.Type.MegaMagnet:
                    var megaMagnet = new GasStationBoosters.MegaMagnetBooster();
                    megaMagnet.Create(_boostersConfig.Magnet, _profile.MagnetLevel, _nodesFactory, _powerupManager, _playerVehicle);
                    return megaMagnet;
                case Booster.Type.ExtraKillScore:
                    var extraDoubleScore = new GasStationBoosters.ExtraDoubleScoreBooster();
                    extraDoubleScore.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return extraDoubleScore;
                // StartX2 shares the DoubleScore config and level with X2.
                case Booster.Type.StartX2:
                    var startBooster = new StartDoubleScoreBooster();
                    startBooster.Create(_boostersConfig.DoubleScore, _profile.DoubleScoreLevel, _nodesFactory);
                    return startBooster;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default of 1 leaves config durations unchanged.
        /// </summary>
        private float _boosterDurationMultiplier = 1;

        public void SetBoosterDurationMultiplier(float multiplier)
        {
            _boosterDurationMultiplier = multiplier;
        }
    }
}
