/*
 * A gas-station double-shot booster with twice the duration that enables the fire effect on top of
 * double shot. Its type is SuperDoubleshot, so TimedBooster uses "empty" instead of a "_2" state
 * for its ending phase.
 */
using BelviRen.Play.Configs;
using System;
using System.Collections.Generic;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
    class SuperFirePowerBooster : FirePowerBooster
    {
        public override List<Type> ReplaceList
        {
            get { return _replaceList; }
        }

        public SuperFirePowerBooster()
            : base(Type.SuperDoubleshot)
        {
        }

        public override void Apply(PlayerVehicle vehicle)
        {
            base.Apply(vehicle);
            vehicle.EnableFire(true);
        }

        protected override void DisconnectImpl()
        {
            // The base clears double shot first, then fire is turned off.
            base.DisconnectImpl();
            _vehicle.EnableFire(false);
        }

        protected override float GetBoosterDuration(BoostersConfig.FirePowerConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            return duration * 2;
        }

        readonly List<Type> _replaceList = new List<Type> { Type.Doubleshot };
    }
}
