/*
 * Plain data classes holding tuning values for each booster and for starter boosters, one nested
 * class per kind, gathered as fields of BoostersConfig.
 */
namespace BelviRen.Play.Configs
{
    class BoostersConfig
    {
        public class StarterBoostersConfig
        {
            public float QuickStartDistance;
            public float BoosterDurationMultiplier;
            public float DoubleScoreDuration;
        }

        public class NitroConfig
        {
            public float AccelerationTime;
            public float DeccelerationTime;
            /// <summary>
            /// Scaled by Physics.DistanceScale, this is the extra speed nitro reaches after
            /// AccelerationTime seconds; DeccelerationTime is how long it takes to drop back to
            /// zero.
            /// </summary>
            public float Speed;
            public float InitialDistance;
            /// <summary>
            /// NitroBooster uses InitialDistance + IncreaseDistanceByLevel*(level - 1) as the
            /// distance to hold full speed.
            /// </summary>
            public float IncreaseDistanceByLevel;
        }

        public class MagnetConfig
        {
            public float Duration;
            public float IncreaseByLevel;
            /// <summary>
            /// Nullable, so a config can leave the magnet speed unset.
            /// </summary>
            public float? Speed;
        }

        public class RepairKitConfig
        {
            public int HitsToRepair;
            public int IncreaseByLevel;
        }

        public class FirePowerConfig
        {
            public float Duration;
            public float IncreaseByLevel;
        }

        public class DoubleScoreConfig
        {
            public float Duration;
            public float IncreaseByLevel;
        }

        public StarterBoostersConfig StarterBoosters;
        public NitroConfig Nitro;
        public MagnetConfig Magnet;
        public FirePowerConfig FirePower;
        public DoubleScoreConfig DoubleScore;
        public RepairKitConfig RepairKit;
    }
}
