/*
 * Score-doubling booster whose duration grows with the upgrade level.
 */
using BelviRen.Play.Configs;

namespace BelviRen.Play.Boosters
{
    internal class DoubleScoreBooster : TimedBooster
    {
        public DoubleScoreBooster()
            : base(Type.X2)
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
        /// Duration plus IncreaseByLevel for each level above 1. Example: 10, 2 and level 3 give
        /// 14. Subclasses override this to scale it.
        /// </summary>
        protected virtual float GetBoosterDuration(BoostersConfig.DoubleScoreConfig config, int level)
        {
            return config.Duration + config.IncreaseByLevel * (level - 1);
        }
    }
}
