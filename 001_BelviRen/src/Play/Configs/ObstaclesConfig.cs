/*
 * Declares tuning records as plain public fields with no behaviour, covering boosters, enemies,
 * messages, the player and spawning, each split into nested classes. EnemiesConfig is read by
 * EnemyVehicle and SpecialEnemyVehicle. Those classes take hit points, the collision speed
 * increase and per-enemy shield values from it.
 */
namespace BelviRen.Play.Configs
{
    internal class BoostersConfig
    {
        public StarterBoostersConfig StarterBoosters;
        public NitroConfig Nitro;
        public MagnetConfig Magnet;
        public FirePowerConfig FirePower;
        public DoubleScoreConfig DoubleScore;
        public RepairKitConfig RepairKit;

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
            public float Speed;
            public float InitialDistance;
            public float IncreaseDistanceByLevel;
        }

        public class MagnetConfig
        {
            public float Duration;
            public float IncreaseByLevel;
            /// <summary>
            /// The only nullable value in the booster records, so an absent speed stays distinct
            /// from zero.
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
    }

    public class EnemiesConfig
    {
        /// <summary>
        /// Indexed by shield level minus one in EnemyVehicle.SetShieldLevel; higher levels are
        /// clamped to the last entry, e.g. with 3 entries, level 5 reads index 2.
        /// </summary>
        public int[] EnemyHitPoints;
        /// <summary>
        /// A jagged array, so each row can have its own length.
        /// </summary>
        public EnemyParams[][] EnemiesParams;
        public GasTruckParams GasTruck;
        public SpecialEnemyParams ShieldedVan;
        public SpecialEnemyParams DailyDrone;
        public ShootingEnemyParams ShootingJeep;
        public ShootingEnemyParams Tank;
        public SpecialEnemyParams ScoreBoardRival;
        public MissileConfig Rocket;

        /// <summary>
        /// Defaults to 6 unless set otherwise. EnemyVehicle multiplies it by Physics.DistanceScale
        /// and adds it to the other vehicle's speed when a collision normal points almost fully
        /// along +Y.
        /// </summary>
        public float EnemySpeedIncrease = 6f;
        public float[] EnemySpeedDifference;
        public int GasStationChance;


        public class MissileConfig
        {
            public float YellowWarningDuration;
            public float RedWarningDuration;
            public float Speed;
        }

        /// <summary>
        /// Base record for every enemy. ShieldLevel is the starting level passed to SetShieldLevel,
        /// so it counts from 1.
        /// </summary>
        public class EnemyParams
        {
            public float[] SpeedDifference;
            public int ShieldLevel;
            public int[] Coins;
            public int BoosterChance;
            public int KillScore;
        }

        /// <summary>
        /// LevelStep and Increase raise the shield with the profile level using integer division.
        /// E.g. ShieldLevel 2, LevelStep 5, Increase 1 and level 12 give 2 + 12/5*1 = 4. Both
        /// values must be above zero to have any effect.
        /// </summary>
        public class SpecialEnemyParams : EnemyParams
        {
            public int LevelStep;
            public int Increase;
            public int SpecialBoosterCount;
        }

        public class GasTruckParams : SpecialEnemyParams
        {
            public float ExplosionRadius;
        }

        /// <summary>
        /// Adds weapon values on top of the special-enemy fields; the same type serves both the
        /// ShootingJeep and Tank entries.
        /// </summary>
        public class ShootingEnemyParams : SpecialEnemyParams
        {
            public float WeaponSpeed;
            public float ShootSpeed;
            public int Damage;
        }
    }


    /// <summary>
    /// Text, links and push-notification records; each push record adds no fields to PushData and
    /// differs from the others only by its type.
    /// </summary>
    public class MessageConfig
    {
        public ReadyPushConfig ReadyPush;
        public LivesPushConfig LivesPush;
        public ScoreboardPushConfig ScoreboardPush;
        public AreYouReadyPushConfig AreYouReadyPush;
        public UpgradeYourCarNotificationConfig UpgradeYourCarNotification;

        public string RateUsUrlIOS;
        public string RateUsUrlAndroid;
        public int RateUsPeriod;
        public string InviteMessage;
        public string ShareMoreLink;

        public string ShareLink;
        public string ShareMessage;
        public string BragLink;
        public string BragButtonText;
        public string InviteLink;
        public string BragMessage;

        public string LivesLink;
        public string LivesButtonText;
        public string LivesMessage;

        public string SupportEmail;
        public string SupportSubject;
        public string SupportMessageTemplate;

        public class PushData
        {
            public string Title;
            public string Message;
            public string Type;
        }

        public class ReadyPushConfig : PushData
        {
        }

        public class LivesPushConfig : PushData
        {
        }

        public class ScoreboardPushConfig : PushData
        {
        }

        public class AreYouReadyPushConfig : PushData
        {
        }

        public class UpgradeYourCarNotificationConfig : PushData
        {
        }
    }

    /// <summary>
    /// The nested records group the acceleration, weapon and per-car starting values; Weapon and
    /// Cars are arrays of those records.
    /// </summary>
    public class PlayerConfig
    {
        public int PlayerVehicleOnTapStep;
        public int PlayerVehicleOnTapDistance;
        public float InitialSpeedIncrease;
        public float InitialSpeedLevelStep;
        public int[] HitPoints;
        public WeaponConfig[] Weapon;
        public InitialCarParams[] Cars;
        public AccelerationDistanceConfig AccelerationDistance;
        public AccelerationConfig Acceleration;

        public class AccelerationConfig
        {
            public float Initial;
            public int FromLevel;
            public int LevelStep;
            public float Increase;
        }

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
            public float NitroMaxSpeed;
            public float AccelerationDistanceMultiplier;
            public float AccelerationMultiplier;
            public int ShieldInitialLevel;
            public int WeaponInitialLevel;
            public int SideGunsInitialLevel;
            public int MachineGunInitialLevel;
            public float KillScoreMultiplier;
            public float MagnetRadiusMultiplier;
        }
    }

    /// <summary>
    /// Probability and distance tables are plain arrays, while the enemy, obstacle and rocket
    /// tables are jagged arrays, so none of their lengths are tied to each other.
    /// </summary>
    public class SpawnConfig
    {
        public float[] Waves;
        public float FirstWaveLevelStep;
        public float FirstWaveDecrease;
        public int[][] Enemies;
        public int[][] Obstacles;
        public int[][] Rockets;
        public int[] ObstacleProbability;
        public int[] GasTruckProbability;
        public int[] ShieldedVanProbability;
        public int[] ShootingJeepProbability;
        public int[] DailyDroneProbability;
        public int[] TankProbability;

        public float[] SpacedObstaclesGap;
        public float DoubleObstaclesGap;
        public float[] SpacedRocketsInternval;
        public float ObstacleTimeToAppear;

        public float[] EnemySpawnDistance;
        public float ObstacleSpawnDistance;
        public float[] ObstacleSpawnDistanceArray;
        public float UpcomimgRivalDistance;
        public float ObstacleWarningDistance;
    }
}
