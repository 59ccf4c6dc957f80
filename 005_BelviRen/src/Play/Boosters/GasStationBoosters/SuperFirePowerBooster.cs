/*
 * Super double-shot booster that replaces Doubleshot. The weapon doubleshot comes from the base
 * class, the duration is doubled, and the vehicle's fire effect stays on until destroy.
 */
using System.Collections.Generic;
using BelviRen.Play.Configs;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
	internal class SuperFirePowerBooster : FirePowerBooster
    {
    	private readonly List<Booster.Type> _replaceList = new List<Booster.Type>{Booster.Type.Doubleshot};

        public SuperFirePowerBooster() 
			: base(Type.FirePower)
        {
        }

        public override List<Type> ReplaceList
        {
            get { return _replaceList; }
        }

        public override void Apply(PlayerVehicle vehicle)
        {
            base.Apply(vehicle);

            vehicle.EnableFire(true);
        }

        protected override void DisconnectImpl()
        {
            // Base cleanup turns Doubleshot off first, then the fire effect goes off.
            base.DisconnectImpl();

            _vehicle.EnableFire(false);
        }

        protected override float GetBoosterDuration(BoostersConfig.FirePowerConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            // Example: 11 becomes 22.
            return duration*2;
        }
    }
}
