/*
 * A double-score booster that reports Respawn as true and becomes endless when prolonged with a
 * negative duration.
 */
using BelviRen.Play.Configs;
using Pulse;
using System;

namespace BelviRen.Play.Boosters
{
    class StartDoubleScoreBooster : DoubleScoreBooster
    {
		public override bool Respawn { get { return true; } }

        public StartDoubleScoreBooster() : base(Type.StartX2)
        {
        }

		/// <summary>
		/// Declared virtual, not override, so it hides TimedBooster.Prolong(float): only calls made
		/// through this type reach it, and only a negative value has an effect.
		/// </summary>
		public virtual void Prolong(float duration) 
		{
			if (duration < 0)
                InfinityFlag = true;
		}
    }
}
