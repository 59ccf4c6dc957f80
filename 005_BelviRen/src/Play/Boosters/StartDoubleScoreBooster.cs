/*
 * A double-score booster of type StartX2 that respawns; its own Prolong only switches on infinite
 * duration for a negative value.
 */
using System;

namespace BelviRen.Play.Boosters
{
    class StartDoubleScoreBooster : DoubleScoreBooster
    {
        public StartDoubleScoreBooster():base(Type.StartX2)
        {
        }

        public override bool Respawn
        {
            get { return true; }
        }

        /// <summary>
        /// This hides TimedBooster.Prolong(float) rather than overriding it. Calls made through
        /// TimedBooster, such as in ConnectImpl and Prolong(), still run the base version.
        /// </summary>
        public virtual void Prolong(float duration)
        {
            if (duration < 0)
            {
                InfinityFlag = true;
            }
        }
    }
}
