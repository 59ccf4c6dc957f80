/*
 * A gas-station double-score variant with twice the level-based duration that also turns on the
 * vehicle's fire effect while it runs. Apply enables fire after the base has connected, and
 * DisconnectImpl disables it through the vehicle stored by Apply.
 */
using BelviRen.Play.Configs;
using System;
using System.Collections.Generic;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
    class ExtraDoubleScoreBooster : DoubleScoreBooster
    {
        public override List<Type> ReplaceList
        {
            get { return _replaceList; }
        }

        public ExtraDoubleScoreBooster()
            : base(Booster.Type.ExtraKillScore)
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

        protected override float GetBoosterDuration(BoostersConfig.DoubleScoreConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            // e.g. a level-based 14 seconds becomes 28, before the duration multiplier applies.
            return duration * 2;
        }

        /// <summary>
        /// Lists its own type, where the other gas-station variants list their basic type.
        /// </summary>
        readonly List<Type> _replaceList = new List<Type> { Type.ExtraKillScore };
    }
}
