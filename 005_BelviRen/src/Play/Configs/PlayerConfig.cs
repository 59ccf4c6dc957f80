/*
 * Player tuning data: acceleration and acceleration-distance settings, an array of weapon stats,
 * hit points, tap settings and one InitialCarParams entry per car in the Cars array.
 */
namespace BelviRen.Play.Configs
{
    public class PlayerConfig
    {
        public class AccelerationConfig
        {
            public float Initial;
            public int FromLevel;
            public int LevelStep;
            public float Increase;
        }

        /// <summary>
        /// Same shape as AccelerationConfig, but with Decrease in place of Increase.
        /// </summary>
        public class AccelerationDistanceConfig
        {
            public float Initial;
            public int FromLevel;
            public int LevelStep;
            public float Decrease;
        }

        public class WeaponConfig
        {
            public int Damage;
            public float Delay;
            public float Speed;
        }

        public class InitialCarParams
        {
            public float InitialSpeed;
            public float MaxSpeed;
            /// <summary>
            /// NitroMaxSpeed is kept separately from MaxSpeed.
            /// </summary>
            public float NitroMaxSpeed;
            public float AccelerationDistanceMultiplier;
            public float AccelerationMultiplier;
            public int ShieldInitialLevel;
            public int WeaponInitialLevel;
            public int SideGunsInitialLevel;
            public int MachineGunInitialLevel;
            public float KillScoreMultiplier;
            public float MagnetRadiusMultiplier;

            /// <summary>
            /// The nullable fields here, plus X2BoosterChance and QuickStartDistance, let a car
            /// entry leave the value unset.
            /// </summary>
            public int? ObstacleHitPoints;

            public int? X2BoosterChance;
            public int[] KingCoinsChances;
            public int? QuickStartDistance;
        }

        public int PlayerVehicleOnTapStep;
        public int PlayerVehicleOnTapDistance;

        public float InitialSpeedIncrease;
        public float InitialSpeedLevelStep;
        public int[] HitPoints;

        public WeaponConfig[] Weapon;

        public InitialCarParams[] Cars;

        public AccelerationDistanceConfig AccelerationDistance;
        public AccelerationConfig Acceleration;
    }
}
