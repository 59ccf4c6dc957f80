/*
 * Stronger magnet booster that replaces a plain Magnet. It lasts twice the level-scaled duration
 * and enables the vehicle's fire effect between Apply and Destroy, on top of the magnet pull.
 */
using System.Collections.Generic;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
    internal class MegaMagnetBooster : MagnetBooster
    {
        private readonly List<Booster.Type> _replaceList = new List<Booster.Type> {Booster.Type.Magnet};

        public MegaMagnetBooster()
            : base(Type.MegaMagnet)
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

            // Runs after base cleanup, which also stops the magnet sound.
            _vehicle.EnableFire(false);
        }

        protected override float GetBoosterDuration(BoostersConfig.MagnetConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            // Example: a base duration of 12 becomes 24.
            return duration*2;
        }
    }
}
