/*
 * Owns the play scene's content managers and node pools. Create opens five content managers from
 * zip archives and prefills one pool for each reusable node type, plus one pool for each player
 * vehicle. Destroy empties the pools and then disposes the managers. Paired Create and Destroy
 * methods take nodes from and return them to a pool, and some of them send a state event to pick
 * or reset a variant. The level, fire, splash, milestone, countdown, sound, music and
 * parameterless player nodes are loaded fresh on every call and are not tracked here.
 */
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;

namespace BelviRen.Play
{
	public class NodesFactory
	{
		ResourceProvider _resourceProvider;
		private IContentManager _levelContentManager;
		private IContentManager _playerContentManager;
		private IContentManager _enemyContentManager;
		private IContentManager _powerupContentManager;
		private IContentManager _commonContentManager;

		public IContentManager CommonContentManager
		{
			get { return _commonContentManager; }
		}

		NodePool _enemyPool;
		NodePool _explosionPool;
		NodePool _bulletPool;
		NodePool _enemyBulletPool;
		NodePool _barrierPool;
		NodePool _barrierTilePool;
		NodePool _powerupPool;
		NodePool _coinPool;
		NodePool _boosterPool;
		NodePool _missilePool;
		NodePool _missileWarningPool;
		NodePool _moneyVanPool;
		NodePool _gusTrackPool;
		NodePool _specialEnemyPool;
		NodePool _rivalVehiclePool;

		/// <summary>
		/// Holds one pool per player vehicle, indexed by vehicle index, with its length fixed by
		/// playerVehicleCount in Create.
		/// </summary>
		NodePool[] _playerVehiclePools;

        NodePool _dailyDronePool;

		int _level;
		int _vehicleIndex;
		private NodePool _rivalPool;

		public void Create(Game game, ResourceProvider resourceProvider, int level, int vehicleIndex, int enemy, int playerVehicleCount)
		{
			_level = level;
			_vehicleIndex = vehicleIndex;

			_playerVehiclePools = new NodePool[playerVehicleCount];

			_resourceProvider = resourceProvider;
			_levelContentManager = _resourceProvider.BuildContentManager(game, "round", "/game/", "round.zip");
			_playerContentManager = _resourceProvider.BuildContentManager(game, "player", "/game/", "player.zip");
			_enemyContentManager = _resourceProvider.BuildContentManager(game, "enemy", "/game/", "enemy.zip");
			_powerupContentManager = _resourceProvider.BuildContentManager(game, "booster", "/game/", "booster.zip");
			_commonContentManager = _resourceProvider.BuildContentManager(game, "common", "/game/", "common.zip");

			// The enemy scene wraps by enemy % 15, so enemy 17 loads enemy2.scene. The pool is
			// prefilled with 10 nodes.
			_enemyPool = new NodePool(_enemyContentManager, string.Format("enemy{0}.scene", enemy % 15));
			_enemyPool.Initialize(10);

			_explosionPool = new NodePool(_enemyContentManager, "explosion.scene");
			_explosionPool.Initialize(10);

			// Bullets use the scene of the selected player vehicle, so vehicleIndex 2 loads
			// bullet2.scene.
			_bulletPool = new NodePool(_playerContentManager, string.Format("bullet{0}.scene", vehicleIndex));
			_bulletPool.Initialize(30);

			_enemyBulletPool = new NodePool(_enemyContentManager, "bullet.scene");
			_enemyBulletPool.Initialize(10);

			// The barrier and barrier-tile pools are prefilled with Background.LinesCount nodes
			// each.
			_barrierPool = new NodePool(_levelContentManager, string.Format("barrier{0}.scene", level));
			_barrierPool.Initialize(Background.LinesCount);

			_barrierTilePool = new NodePool(_levelContentManager, string.Format("near_barrier_tile{0}.scene", level));
			_barrierTilePool.Initialize(Background.LinesCount);

			_powerupPool = new NodePool(_powerupContentManager, "powerup.scene");
			_powerupPool.Initialize(30);

			_coinPool = new NodePool(_powerupContentManager, "coin.scene");
			_coinPool.Initialize(50);

            // The booster pool loads powerup.scene from the player archive, while _powerupPool
            // loads a scene of the same name from the booster archive. _rivalPool loads
            // player.scene from the booster archive.
            _boosterPool = new NodePool(_playerContentManager, "powerup.scene");
            _boosterPool.Initialize(5);


            _rivalPool = new NodePool(_powerupContentManager, "player.scene");
            _rivalPool.Initialize(5);

			_missilePool = new NodePool(_commonContentManager, "missile.scene");
			_missilePool.Initialize(5);

			_missileWarningPool = new NodePool(_commonContentManager, "warning.scene");
			_missileWarningPool.Initialize(5);

			_moneyVanPool = new NodePool(_enemyContentManager, "moneyvan.scene");
			_moneyVanPool.Initialize(2);

			_gusTrackPool = new NodePool(_enemyContentManager, "gastruck.scene");
			_gusTrackPool.Initialize(2);

			_specialEnemyPool = new NodePool(_enemyContentManager, "special_enemy.scene");
			_specialEnemyPool.Initialize(1);

            _dailyDronePool = new NodePool(_enemyContentManager, "kvadrakopter.scene");
            _dailyDronePool.Initialize(1);

			_rivalVehiclePool = new NodePool(_enemyContentManager, "friend.scene");
			_rivalVehiclePool.Initialize(5);
                                                                   
			// Each player vehicle gets its own pool of 5 nodes loaded from player{i}.scene.
			for (int i = 0; i < playerVehicleCount; i++)
			{
				var pool = new NodePool(_playerContentManager, string.Format("player{0}.scene", i));
				pool.Initialize(5);
				_playerVehiclePools[i] = pool;
			}
		}

		/// <summary>
		/// The pools are emptied before the content managers that loaded their nodes are disposed.
		/// Nodes that are still taken out and not returned are not disposed by Deinitialize.
		/// </summary>
		public void Destroy()
		{
			_enemyPool.Deinitialize();
			_explosionPool.Deinitialize();
			_bulletPool.Deinitialize();
			_enemyBulletPool.Deinitialize();
			_rivalVehiclePool.Deinitialize();
			_barrierTilePool.Deinitialize();
			_barrierPool.Deinitialize();
			_powerupPool.Deinitialize();
			_coinPool.Deinitialize();
			_boosterPool.Deinitialize();
			_rivalPool.Deinitialize();
			_missilePool.Deinitialize();
			_missileWarningPool.Deinitialize();
			_moneyVanPool.Deinitialize();
			_gusTrackPool.Deinitialize();
			_specialEnemyPool.Deinitialize();
		    _dailyDronePool.Deinitialize();

			for (int i = 0; i < _playerVehiclePools.Length; i++)
			{
				_playerVehiclePools[i].Deinitialize();
				_playerVehiclePools[i] = null;
			}

			_levelContentManager.Dispose();
			_playerContentManager.Dispose();
			_enemyContentManager.Dispose();
			_powerupContentManager.Dispose();
			_commonContentManager.Dispose();
		}

		public Node CreateLevelNode()
		{
			// The level scene is chosen by the level passed to Create, so level 3 loads
			// screenNode.round3.scene.
			var node = _levelContentManager.Load<Node>(string.Format("screenNode.round{0}.scene", _level));
			node.Initialize();
			return node;
		}

        public Node CreateFireNode()
        {
            var node = _levelContentManager.Load<Node>("screenNode.fireAnim.scene");
            node.Initialize();
            return node;
        }

		public Node CreateLevelSplashNode()
		{
			Node node = _levelContentManager.Load<Node>(string.Format("screenNode.splash.scene"));
			node.Initialize();
			return node;
		}

		public Node CreateMileStoneNode()
		{
			Node node = _commonContentManager.Load<Node>( string.Format("mileStone.scene"));
			node.Initialize();
			return node;
		}

		public Node CreateCountDownNode()
		{
			Node node = _commonContentManager.Load<Node>(string.Format("countdown.scene"));
			node.Initialize();
			return node;
		}

		/// <summary>
		/// Loads a new, unpooled node for the vehicle chosen in Create. The overload below takes a
		/// node from the per-vehicle pool instead.
		/// </summary>
		public Node CreatePlayerNode()
		{
			var node = _playerContentManager.Load<Node>(string.Format("player{0}.scene", _vehicleIndex));
			node.Initialize();
			return node;
		}

		public Node CreatePlayerNode(int vehicleIndex)
		{
			// The index must be below playerVehicleCount. The node must later be returned through
			// DestroyPlayerVehicleNode with the same index.
			var pool = _playerVehiclePools[vehicleIndex];
			var node = pool.TakeNode();
			return node;
		}

		public Node CreateEnemyNode(int level)
		{
			Node node = _enemyPool.TakeNode();
			// The enemy variant is chosen with a "car{level}" state event. DestroyEnemyNode sends
			// "empty" before pooling, so reused nodes start reset.
			node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", level)));
			return node;
		}

		public Node CreateEnemyBulletNode()
		{
			Node node = _enemyBulletPool.TakeNode();
			return node;
		}

		public void DestroyEnemyBulletNode(Node node)
		{
			_enemyBulletPool.PutNode(node);
		}

		public Node CreateBulletNode(int level)
		{
			Node node = _bulletPool.TakeNode();
			// The bullet variant is chosen with a "bullet_{level}" state event. DestroyBulletNode
			// resets it with "empty".
			node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("bullet_{0}", level)));
			return node;
		}

		public void DestroyEnemyNode(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			_enemyPool.PutNode(node);
		}

		public Node CreateExplosionNode()
		{
			Node node = _explosionPool.TakeNode();
			return node;
		}

		public void DestroyExplosionNode(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			_explosionPool.PutNode(node);
		}

		public void DestroyBulletNode(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			_bulletPool.PutNode(node);
		}

		public Node CreateBarrierNode()
		{
			Node node = _barrierPool.TakeNode();
			return node;
		}

		public Node CreateBarrierTileNode()
		{
			Node node = _barrierTilePool.TakeNode();
			return node;
		}

		public void DestroyBarrierNode(Node node)
		{
			_barrierPool.PutNode(node);
		}

		public void DestroyBarrierTileNode(Node node)
		{
			_barrierTilePool.PutNode(node);
		}

		public Node CreatePowerupNode()
		{
			Node node = _powerupPool.TakeNode();
			return node;
		}

		public void DestroyPowerupNode(Node node)
		{
			_powerupPool.PutNode(node);
		}

		public Node CreateCoinNode()
		{
			Node node = _coinPool.TakeNode();
			return node;
		}

		public void DestroyCoinNode(Node node)
		{
			_coinPool.PutNode(node);
		}

		public Node CreateBoosterNode()
		{
			Node node = _boosterPool.TakeNode();
			return node;
		}

		public void DestroyBoosterNode(Node node)
		{
			_boosterPool.PutNode(node);
		}

		public Node CreateMissileWarningNode()
		{
			Node node = _missileWarningPool.TakeNode();
			return node;
		}

		public void DestroyMissileWarningNode(Node node)
		{
			_missileWarningPool.PutNode(node);
		}

		public Node CreateMissileNode()
		{
			Node node = _missilePool.TakeNode();
			return node;
		}

		public void DestroyMissileNode(Node node)
		{
			_missilePool.PutNode(node);
		}

		public Node CreateMoneyVanNode()
		{
			var node = _moneyVanPool.TakeNode();
			node.StateMachine.SendEvent(new ParamEvent<string>("car"));
			return node;
		}

		/// <summary>
		/// The node is returned without an "empty" reset, and CreateMoneyVanNode sends "car" again
		/// when it is reused.
		/// </summary>
		public void DestroyMoneyVanNode(Node node)
		{
			_moneyVanPool.PutNode(node);
		}

		public Node CreateGasTruckNode()
		{
			var node = _gusTrackPool.TakeNode();
			node.StateMachine.SendEvent(new ParamEvent<string>("car"));
			return node;
		}

		public void DestroyGasTruckNode(Node node)
		{
			_gusTrackPool.PutNode(node);
		}

		public Node CreateSpecialEnemyNode()
		{
			var node = _specialEnemyPool.TakeNode();
			// The special enemy is switched to "car0" and then immediately to "empty", so it
			// leaves the factory in the empty state.
			node.StateMachine.SendEvent(new ParamEvent<string>("car0"));
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			return node;
		}

		public void DestroySpecialEnemyNode(Node node)
		{
			_specialEnemyPool.PutNode(node);
		}

	    public Node CreateDailyDroneNode()
	    {
	        var node = _dailyDronePool.TakeNode();
            node.StateMachine.SendEvent(new ParamEvent<string>("car"));
	        return node;
	    }

        public void DestroyDailyDroneNode(Node node)
        {
			node.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            _dailyDronePool.PutNode(node);
        }

		public Node CreateRivalVehicleNode()
		{
			var node = _rivalVehiclePool.TakeNode();
			return node;
		}

        public Node CreateRivalPowerUp()
        {
            var node = _rivalPool.TakeNode();
            // The rival power-up is switched to the "player" state when taken and returned to the
            // pool without a reset.
            node.StateMachine.SendEvent(new ParamEvent<string>("player"));
            return node;
        }

        public void DestroyRivalPowerUp(Node node)
        {
            _rivalPool.PutNode(node);
        }

		public void DestroyRivalVehicleNode(Node node)
		{
			_rivalVehiclePool.PutNode(node);
		}

		/// <summary>
		/// vehicleId must match the index used with CreatePlayerNode(int), or the node ends up in
		/// another vehicle's pool.
		/// </summary>
		public void DestroyPlayerVehicleNode(Node node, int vehicleId)
		{
			var pool = _playerVehiclePools[vehicleId];
			pool.PutNode(node);
		}

		public Node CreateSoundsNode()
		{
			// Sound and music nodes come from the level archive and are loaded fresh on each call.
			var node = _levelContentManager.Load<Node>("sound_fx.scene");
			node.Initialize();
			return node;
		}

		public Node CreateMusicNode()
		{
			var node = _levelContentManager.Load<Node>("sound_music.scene");
			node.Initialize();
			return node;
		}
	}
}
