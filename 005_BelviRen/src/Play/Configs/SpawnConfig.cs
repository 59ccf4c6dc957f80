/*
 * Spawn tuning: wave values, jagged enemy, obstacle and rocket tables, a probability array for
 * obstacles and each special enemy type, and the gaps, intervals and distances used to place
 * obstacles, rockets and rivals.
 */
namespace BelviRen.Play.Configs
{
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
        /// <summary>
        /// Obstacle spawn distance is offered both as a single value and as an array.
        /// </summary>
        public float[] ObstacleSpawnDistanceArray;
        public float UpcomimgRivalDistance;
        public float ObstacleWarningDistance;
    }
}
