/*
 * Defines the shielded van enemy, a special enemy vehicle built from the factory's money van node
 * and later returned through the matching money van destroy call. Its typed Create accepts only
 * SpecialEnemyParams and passes everything to the base Create.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Powerups;

namespace BelviRen.Play.Obstacles
{
    class ShieldedVanEnemyVehicle : SpecialEnemyVehicle
    {
        /// <summary>
        /// Reads the stored params back as SpecialEnemyParams, which relies on _enemyParams holding
        /// the object that Create passed in.
        /// </summary>
        public override EnemiesConfig.SpecialEnemyParams SpecialParams
        {
            get { return (EnemiesConfig.SpecialEnemyParams)_enemyParams; }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateMoneyVanNode();
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyMoneyVanNode(node);
        }

        public void Create(Common.Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
        }

        public ShieldedVanEnemyVehicle():
            base(Type.ShieldedVan)
        {
        }
    }
}
