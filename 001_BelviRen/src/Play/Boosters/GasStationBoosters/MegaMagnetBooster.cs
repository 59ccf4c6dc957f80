/*
 * A gas-station magnet with doubled duration that also enables the vehicle's fire effect while
 * active. It inherits the powerup pulling from MagnetBooster and lists Magnet in ReplaceList.
 */
using BelviRen.Play.Configs;
using System;
using System.Collections.Generic;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
    class MegaMagnetBooster : MagnetBooster
    {
        public override List<Type> ReplaceList
        {
            get { return _replaceList; }
        }

        public MegaMagnetBooster()
            : base(Type.MegaMagnet)
        {
        }

        public override void Apply(PlayerVehicle vehicle)
        {
            base.Apply(vehicle);
            vehicle.EnableFire(true);
        }

        protected override void DisconnectImpl()
        {
            base.DisconnectImpl();
            _vehicle.EnableFire(false);
        }

        protected override float GetBoosterDuration(BoostersConfig.MagnetConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            // The doubling and the later duration multiplier compound, e.g. 10 becomes 20, and 30
            // with a multiplier of 1.5.
            return duration * 2;
        }

        readonly List<Type> _replaceList = new List<Type> { Type.Magnet };
    }
}
