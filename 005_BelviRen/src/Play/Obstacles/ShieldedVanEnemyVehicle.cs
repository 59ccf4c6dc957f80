/*
 * Spawns the money-van special enemy. It uses the factory's money-van node and otherwise keeps the
 * shared special-enemy setup, including the profile-scaled shield.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal class ShieldedVanEnemyVehicle : SpecialEnemyVehicle
    {
        public ShieldedVanEnemyVehicle() : base(Type.ShieldedVan)
        {
        }


        public override EnemiesConfig.SpecialEnemyParams SpecialParams
        {
            // Returns the stored params cast to SpecialEnemyParams. A value of any other type
            // would make this cast throw.
            get { return (EnemiesConfig.SpecialEnemyParams) _params; }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateMoneyVanNode();
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyMoneyVanNode(node);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            // Adds nothing to the base setup; the call goes straight through to
            // SpecialEnemyVehicle.Create.
            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);           
        }
    }
}
