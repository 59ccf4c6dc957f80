/*
 * Enemy tuning data. EnemyParams holds values shared by all enemies, and SpecialEnemyParams adds
 * level-step, increase and booster-count values. GasTruckParams and ShootingEnemyParams extend it
 * with an explosion radius or weapon values. Ordinary enemies sit in the jagged EnemiesParams
 * array, while each special enemy and the rocket missile have their own named field.
 */
namespace BelviRen.Play.Configs
{
    public class EnemiesConfig
    {
        public class MissileConfig
        {
            public float YellowWarningDuration;
            public float RedWarningDuration;
            public float Speed;
        }

        public class EnemyParams
        {
            public float[] SpeedDifference;
            public int ShieldLevel;
            public int[] Coins;
            public int[] KingCoins;
            public int BoosterChance;
            public int KillScore;
        }

        public class GasTruckParams:SpecialEnemyParams
        {
            public float ExplosionRadius;
        }

        public class SpecialEnemyParams : EnemyParams
        {
            public int LevelStep;
            public int Increase;
            public int SpecialBoosterCount;
        }

        public class ShootingEnemyParams : SpecialEnemyParams
        {
            public float WeaponSpeed;
            public float ShootSpeed;
            public int Damage;
            public int DamageLevelStep;
            public int DamageIncrease;
        }

        public int[] EnemyHitPoints;

        /// <summary>
        /// Jagged array, so each inner array can have its own length.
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
        /// The field initialiser sets 6 before any loaded value is assigned.
        /// </summary>
        public float EnemySpeedIncrease = 6;
        public float[] EnemySpeedDifference;
        public int GasStationChance;
    }
}
