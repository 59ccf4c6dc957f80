/*
 * Gas truck enemy that creates and releases its own node through the factory and reads its
 * parameters as GasTruckParams.
 */
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal class GasTruckEnemyVehicle : SpecialEnemyVehicle
    {
        public GasTruckEnemyVehicle()
            : base(Type.GasTruck)
        {
        }

        /// <summary>
        /// Hides the base Params and casts the stored parameters, so it expects _params to hold the
        /// GasTruckParams passed into Create.
        /// </summary>
        public new EnemiesConfig.GasTruckParams Params
        {
            get { return (EnemiesConfig.GasTruckParams)_params; }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateGasTruckNode();
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroyGasTruckNode(node);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.GasTruckParams enemyParams)
        {
            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
        }
    }
}
