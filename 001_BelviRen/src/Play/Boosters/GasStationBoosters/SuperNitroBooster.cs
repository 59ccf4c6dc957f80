/*
 * A gas-station nitro that doubles the boost distance and enables the vehicle's fire effect while
 * running; it lists Nitro in ReplaceList.
 */
using BelviRen.Play.Configs;
using System;
using System.Collections.Generic;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
    class SuperNitroBooster : NitroBooster
    {
        public override List<Type> ReplaceList
        {
            get { return _replaceList; }
        }

        public SuperNitroBooster()
            : base(Type.SuperNitro)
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

        protected override float GetBoosterDistance(BoostersConfig.NitroConfig config, int level)
        {
            var distance = base.GetBoosterDistance(config, level);
            // A quick-start distance is doubled too, because the base returns it when set; e.g.
            // 500 becomes 1000 before DistanceScale and the multiplier apply.
            return distance * 2;
        }

        readonly List<Type> _replaceList = new List<Type> { Type.Nitro };
    }
}
