/*
 * A timed booster, Type.X2 by default; its duration grows linearly with the upgrade level, and it
 * adds no vehicle effect of its own.
 */
using Pulse;
using BelviRen.Play.Configs;
using System;

namespace BelviRen.Play.Boosters
{
    class DoubleScoreBooster : TimedBooster 
    {
        public DoubleScoreBooster() : base(Type.X2) 
        {
            
        }

        public DoubleScoreBooster(Type type)
            : base(type)
        {

        }

        public void Create(BoostersConfig.DoubleScoreConfig config, int level, NodesFactory nodesFactory)
        {
            Create(nodesFactory, GetBoosterDuration(config, level));
        }

        /// <summary>
        /// Level 1 gives the base duration; e.g. Duration 10, IncreaseByLevel 2 and level 3 give
        /// 14.
        /// </summary>
        protected virtual float GetBoosterDuration(BoostersConfig.DoubleScoreConfig config, int level)
        {
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }
    }
}
