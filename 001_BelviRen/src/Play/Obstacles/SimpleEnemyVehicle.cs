/*
 * Plain enemy vehicle with no weapon. Create records a level and passes the rest to the base, and
 * that level decides which enemy node the factory builds.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.Obstacles
{
    class SimpleEnemyVehicle : EnemyVehicle
    {
        int _level;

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
            // The level is assigned before base.Create, so it is already in place for any node
            // creation that call triggers.
            _level = level;

            base.Create(nodesFactory, physics, enemiesConfig, enemyParams);
        }

        public SimpleEnemyVehicle():
            base(Type.Enemy)
        {
        }
    }
}
