/*
 * Super variant of the double-score booster: its duration is twice the level-scaled value, and it
 * turns the vehicle's fire effect on when applied and off when destroyed.
 */
using System.Collections.Generic;
using BelviRen.Play.Configs;

namespace BelviRen.Play.Boosters.GasStationBoosters
{
	internal class ExtraDoubleScoreBooster : DoubleScoreBooster
    {
    	/// <summary>
    	/// Lists only its own type, ExtraKillScore.
    	/// </summary>
    	private readonly List<Booster.Type> _replaceList = new List<Booster.Type>{Booster.Type.ExtraKillScore};
    
        public ExtraDoubleScoreBooster()
            : base(Type.ExtraKillScore)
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

        protected override float GetBoosterDuration(BoostersConfig.DoubleScoreConfig config, int level)
        {
            var duration = base.GetBoosterDuration(config, level);
            // Example: a base duration of 14 becomes 28.
            return duration*2;
        }
    }
}
