/*
 * A gas-truck special enemy that differs from its base only in the node it creates and frees and
 * in exposing its parameters as GasTruckParams. Create forwards to the base setup. Params casts
 * the stored config, so it relies on a GasTruckParams being stored there.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Configs;

namespace BelviRen.Play.Obstacles
{
	class GasTruckEnemyVehicle : SpecialEnemyVehicle
	{
        public EnemiesConfig.GasTruckParams Params { get { return (EnemiesConfig.GasTruckParams)_powerupConfig; } }

        public GasTruckEnemyVehicle()
            : base(EnemyVehicle.Type.GasTruck)
        {
        }

		protected override Node CreateNode (NodesFactory nodesFactory)
		{
			return nodesFactory.CreateGasTruckNode();
		}
    
		protected override void DestroyNode(NodesFactory nodesFactory, Node node)
		{
			nodesFactory.DestroyGasTruckNode(node);
		}

  		public void Create(Profile profile,  NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.GasTruckParams enemyParams)
		{
            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
		}
	}
}
