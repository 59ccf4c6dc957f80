/*
 * The ordinary enemy vehicle. Its node comes from the factory for a given level and goes back to
 * the factory when destroyed.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal class SimpleEnemyVehicle : EnemyVehicle
    {
        private int _level;

        public SimpleEnemyVehicle()
            : base(Type.Enemy)
        {
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateEnemyNode(_level);
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyEnemyNode(node);
        }

        public void Create(NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, int level, EnemiesConfig.EnemyParams enemyParams)
        {
            // The level is stored before Create because CreateNode reads _level to choose the
            // node.
            _level = level;
            Create(nodesFactory, physics, enemiesConfig, enemyParams);
        }
    }
}
