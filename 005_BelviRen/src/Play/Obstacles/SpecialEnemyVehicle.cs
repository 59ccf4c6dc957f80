/*
 * Base for enemies whose shield grows with the player's profile level. Create runs the plain enemy
 * setup first, then stores the profile and params, then sets the shield level computed from them.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal abstract class SpecialEnemyVehicle : EnemyVehicle
    {
        private EnemiesConfig.SpecialEnemyParams _params;
        protected Profile _profile;

        protected SpecialEnemyVehicle(Type type) : base(type)
        {
        }

        public virtual EnemiesConfig.SpecialEnemyParams SpecialParams
        {
            get { return _params; }
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            // The plain enemy setup runs before _profile and _params are assigned.
            Create(nodesFactory, physics, enemiesConfig, enemyParams);
            _profile = profile;
            _params = enemyParams;
            // Comes last because CalculateShiledLevel reads both _profile and _params.
            SetShieldLevel(CalculateShiledLevel());
        }

        private int CalculateShiledLevel()
        {
            // With ShieldLevel 1, LevelStep 5, Increase 1 and Level 11, the result is 1 + (10/5)*1
            // = 3. If either step value is not positive, the base shield level is kept.
            int result = _params.ShieldLevel;
            if (_params.LevelStep > 0 && _params.Increase > 0)
                result = result + (_profile.Level - 1)/_params.LevelStep*_params.Increase;
            return result;
        }
    }
}
