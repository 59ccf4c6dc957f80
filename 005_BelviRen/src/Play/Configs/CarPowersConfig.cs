/*
 * Data holder for car power tuning: a weights sum, a PowerRate array, an integer multiplier and
 * one Weights entry with a weight per car stat.
 */
namespace BelviRen.Play.Configs
{
    public class CarPowersConfig
    {
        public float WeightsSum;

        public float[] PowerRate;
        public int Multiplier;

        /// <summary>
        /// The stats match those in PlayerConfig.InitialCarParams, though some use different
        /// numeric types here.
        /// </summary>
        public class Weights
        {
            public float InitialSpeed;
            public int MaxSpeed;
            public int AccelerationDistanceMultiplier;
            public float AccelerationMultiplier;
            public float ShieldLevel;
            public float WeaponLevel;
            public float SideGunsLevel;
            public float MachineGunlLevel;
            public float KillScoreMultiplier;
            public float MagnetRadiusMultiplier;
        }

        public Weights Weight;
    }
}
