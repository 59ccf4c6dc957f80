/*
 * Double-shot booster: it turns on the vehicle weapon's Doubleshot while applied and turns it off
 * when destroyed, lasting a level-scaled duration.
 */
using BelviRen.Play.Configs;

namespace BelviRen.Play.Boosters
{
    internal class FirePowerBooster : TimedBooster
    {
        public FirePowerBooster()
            : base(Type.Doubleshot)
        {
        }

        public FirePowerBooster(Type type)
            : base(type)
        {
        }

        public void Create(BoostersConfig.FirePowerConfig config, int level, NodesFactory nodesFactory)
        {
            Create(nodesFactory, GetBoosterDuration(config, level));
        }

        /// <summary>
        /// Level 1 gives the base Duration and each further level adds IncreaseByLevel, so 8, 1.5
        /// and level 3 give 11.
        /// </summary>
        protected virtual float GetBoosterDuration(BoostersConfig.FirePowerConfig config, int level)
        {
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }

        protected override void ConnectImpl()
        {
            base.ConnectImpl();
            _vehicle.Weapon.Doubleshot = true;
        }

        protected override void DisconnectImpl()
        {
            // Cleared before base cleanup; Destroy reaches this through DisconnectImpl.
            _vehicle.Weapon.Doubleshot = false;
            base.DisconnectImpl();
        }
    }
}
