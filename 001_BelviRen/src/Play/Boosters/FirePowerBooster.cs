/*
 * A timed booster that turns on the weapon's double shot while connected and turns it off on
 * disconnect; its duration grows linearly with the upgrade level.
 */
using BelviRen.Play.Configs;
using System;

namespace BelviRen.Play.Boosters
{
    class FirePowerBooster : TimedBooster
    {
        public FirePowerBooster() : base(Type.Doubleshot) 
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

        protected virtual float GetBoosterDuration(BoostersConfig.FirePowerConfig config, int level)
        {
            // e.g. Duration 8, IncreaseByLevel 1.5 and level 5 give 14.
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }

        protected override void ConnectImpl()
        {
            base.ConnectImpl();
            _vehicle.Weapon.Doubleshot = true;
        }

        protected override void DisconnectImpl()
        {
            // Cleared here so double shot ends whenever the booster is destroyed.
            _vehicle.Weapon.Doubleshot = false;
            base.DisconnectImpl();
        }
    }
}
