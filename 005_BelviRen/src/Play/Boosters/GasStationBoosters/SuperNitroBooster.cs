/*
 * Super nitro that replaces Nitro: the base distance from the nitro config and level is doubled,
 * and the vehicle's fire effect is on from Apply until destroy.
 */
using System.Collections.Generic;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
	internal class SuperNitroBooster : NitroBooster
	{
	    /// <summary>
	    /// Returned by ReplaceList to name the plain booster this one takes the place of.
	    /// </summary>
	    private readonly List<Booster.Type> _replaceList = new List<Booster.Type> {Booster.Type.Nitro};

		public SuperNitroBooster() 
			: base(Type.SuperNitro)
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
            base.DisconnectImpl();

            _vehicle.EnableFire(false);
        }

        protected override float GetBoosterDistance(BoostersConfig.NitroConfig config, int level)
        {
            var distance = base.GetBoosterDistance(config, level);
            // Example: a base distance of 50 becomes 100.
            return distance*2;
        }
    }
}
