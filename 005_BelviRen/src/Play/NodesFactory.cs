/*
 * Owns the content managers and node pools for one round and hands out scene nodes to the rest of
 * the game. Create must run before any other call: it builds five content managers and fills each
 * pool with preloaded nodes, choosing scenes by level, enemy and vehicle index. Frequent objects
 * come from pools through Create/Destroy pairs, some of which also switch the node's state
 * machine. Screen, sound and fixed player nodes are loaded fresh on each call, and Destroy empties
 * the pools before disposing the managers.
 */
using System;
using Pulse;
using Pulse.Content;
using Pulse.Events;
using Pulse.Scene;

namespace BelviRen.Play
{
	public class NodesFactory
	{
		private ResourceProvider _resourceProvider;

        // content managers
		private IContentManager _levelContentManager;
		private IContentManager _playerContentManager;
		private IContentManager _enemyContentManager;
		private IContentManager _powerupContentManager;
		private IContentManager _commonContentManager;

        public IContentManager CommonContentManager { get { return _commonContentManager; } }

        // pools
        private NodePool _enemyPool;
		private NodePool _explosionPool;
		private NodePool _bulletPool;
		private NodePool _enemyBulletPool;
	    private NodePool _barrierPool;
		private NodePool _barrierTilePool;
		private NodePool _powerupPool;
		private NodePool _coinPool;
        private NodePool _kingCoinPool;
        /// <summary>
        /// Set in Create from whether the coin container scene could be loaded; read through
        /// HasKingCoin.
        /// </summary>
        private bool _hasKingCoin;
        private NodePool _boosterPool;
        private NodePool _missilePool;
        private NodePool _missileWarningPool;
        private NodePool _moneyVanPool;
        private NodePool _gusTrackPool;
        private NodePool _specialEnemyPool;
        private NodePool _rivalVehiclePool;
        /// <summary>
        /// One pool per player vehicle, indexed from 0 to playerVehicleCount minus 1;
        /// CreatePlayerNode(int) and DestroyPlayerVehicleNode index it directly.
        /// </summary>
        private NodePool[] _playerVehiclePools;
        private NodePool _dailyDronePool;

		private int _level;
	    private int _vehicleIndex;

        private NodePool _rivalPool;

	    /// <summary>
	    /// Pool sizes are preloaded counts, not limits, because TakeNode loads another node when a
	    /// pool runs dry.
	    /// </summary>
	    public void Create(Game game, ResourceProvider resourceProvider, int level, int vehicleIndex, int enemy, int playerVehicleCount)
	    {
			_level = level;
			_vehicleIndex = vehicleIndex;
		    _playerVehiclePools = new NodePool[playerVehicleCount];

		    _resourceProvider = resourceProvider;
		    _levelContentManager = _resourceProvider.BuildContentManager(game, "round", "/game/", "round.bip");
		    _playerContentManager = _resourceProvider.BuildContentManager(game, "player", "/game/", "player.bip");
		    _enemyContentManager = _resourceProvider.BuildContentManager(game, "enemy", "/game/", "enemy.bip");
			_powerupContentManager = _resourceProvider.BuildContentManager(game, "booster", "/game/", "booster.bip");
            _commonContentManager = _resourceProvider.BuildContentManager(game, "common", "/game/", "common.bip");

			// The enemy number wraps at 15, so enemy 17 loads enemy2.scene.
			_enemyPool = new NodePool(_enemyContentManager, String.Format("enemy{0}.scene", enemy % 15));
            _enemyPool.Initialize(10);

			_explosionPool = new NodePool(_enemyContentManager, "explosion.scene");
            _explosionPool.Initialize(10);

			// Player bullets use the selected vehicle's scene, so vehicleIndex 3 loads
			// bullet3.scene.
			_bulletPool = new NodePool(_playerContentManager, String.Format("bullet{0}.scene", vehicleIndex));
			_bulletPool.Initialize(30);

			_enemyBulletPool = new NodePool(_enemyContentManager, "bullet.scene");
            _enemyBulletPool.Initialize(10);

			_barrierPool = new NodePool(_levelContentManager, String.Format("barrier{0}.scene", level));
            // Barriers and their tiles get two preloaded nodes per background line.
            _barrierPool.Initialize(Background.LinesCount * 2);

			_barrierTilePool = new NodePool(_levelContentManager, String.Format("near_barrier_tile{0}.scene", level));
            _barrierTilePool.Initialize(Background.LinesCount*2);

			_powerupPool = new NodePool(_powerupContentManager, "powerup.scene");
			_powerupPool.Initialize(30);

			_coinPool = new NodePool(_powerupContentManager, "coin.scene");
		    _coinPool.Initialize(50);

            // The probe node is disposed when the using block ends. The pool is created either way
            // because Destroy calls Deinitialize on it unconditionally, but it is preloaded only
            // when the scene loaded.
            using (var node = _powerupContentManager.Load<Node>("cont_coins.scene")) // проверяем наличие ресурса
            {
                _kingCoinPool = new NodePool(_powerupContentManager, "cont_coins.scene");
                _hasKingCoin = node != null;
                if (node != null)
                    _kingCoinPool.Initialize(50);
            }

            // These two pools cross namespaces: boosters load powerup.scene from the player
            // manager, and _rivalPool loads player.scene from the powerup manager.
            _boosterPool = new NodePool(_playerContentManager, "powerup.scene");
			_boosterPool.Initialize(5);

            _rivalPool = new NodePool(_powerupContentManager, "player.scene");
            _rivalPool.Initialize(5);

			// специфичные для левела объекты (из общего нэймспэйса)
			_missilePool = new NodePool(_commonContentManager, "missile.scene");
            _missilePool.Initialize(Background.LinesCount * 2);
			_missileWarningPool = new NodePool(_commonContentManager, "warning.scene");
            _missileWarningPool.Initialize(Background.LinesCount * 2);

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

            for (int i = 0; i < playerVehicleCount; i++)
            {
                var playerVehiclePool = new NodePool(_playerContentManager, String.Format("player{0}.scene", i));
                playerVehiclePool.Initialize(5);
                _playerVehiclePools[i] = playerVehiclePool;
            }
		}

		/// <summary>
		/// Pools are emptied before the content managers that loaded their nodes are disposed. Only
		/// nodes sitting in a pool are disposed; nodes still handed out are not tracked here.
		/// </summary>
		public void Destroy()
		{
			// пулы
			_enemyPool.Deinitialize();
            _explosionPool.Deinitialize();
			_bulletPool.Deinitialize();
			_enemyBulletPool.Deinitialize();
		    _rivalVehiclePool.Deinitialize();
			_barrierTilePool.Deinitialize();
		    _barrierPool.Deinitialize();
			_powerupPool.Deinitialize();
		    _coinPool.Deinitialize();
            _kingCoinPool.Deinitialize();
            _boosterPool.Deinitialize();
		    _rivalPool.Deinitialize();

		    _missilePool.Deinitialize();
		    _missileWarningPool.Deinitialize();
		    _moneyVanPool.Deinitialize();
		    _gusTrackPool.Deinitialize();
		    _specialEnemyPool.Deinitialize();
            _dailyDronePool.Deinitialize();

            // Each player pool entry is set to null after its nodes are disposed.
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

	    /// <summary>
	    /// Screen nodes are loaded and initialized on every call rather than pooled, and the
	    /// factory keeps no reference to them. The scene follows the level, so level 2 loads
	    /// screenNode.round2.scene.
	    /// </summary>
	    public Node CreateLevelNode()
		{
			Node node = _levelContentManager.Load<Node>(String.Format("screenNode.round{0}.scene", _level));
			node.Initialize();
			return node;
		}

        public Node CreateBlackoutNode()
        {
            Node node = _levelContentManager.Load<Node>("screenNode.blackout.scene");
            node.Initialize();
            return node;
        }

        public Node CreateFireNode()
        {
            Node node = _levelContentManager.Load<Node>("screenNode.fireAnim.scene");
            node.Initialize();
            return node;
        }

        public Node CreateLevelSplashNode()
		{
			Node node = _levelContentManager.Load<Node>("screenNode.splash.scene");
			node.Initialize();
			return node;
		}

        public Node CreateMileStoneNode()
		{
			Node node = _commonContentManager.Load<Node>("mileStone.scene");
			node.Initialize();
			return node;
		}

        public Node CreateCountDownNode()
		{
			Node node = _commonContentManager.Load<Node>("countdown.scene");
			node.Initialize();
			return node;
		}

        /// <summary>
        /// Loads the selected vehicle's scene fresh on each call, unlike the pooled overload that
        /// accepts any vehicle index.
        /// </summary>
        public Node CreatePlayerNode()
        {
            Node node = _playerContentManager.Load<Node>(String.Format("player{0}.scene", _vehicleIndex));
            node.Initialize();
            return node;
        }

        public Node CreatePlayerNode(int vehicleIndex)
        {
            // A vehicleIndex outside 0 to playerVehicleCount minus 1 throws
            // IndexOutOfRangeException; the node should go back through DestroyPlayerVehicleNode
            // with the same index.
            NodePool playerVehiclePool = _playerVehiclePools[vehicleIndex];
            Node node = playerVehiclePool.TakeNode();
            return node;
        }

        public Node CreateEnemyNode(int level)
        {
            Node node = _enemyPool.TakeNode();
            // The taken node is switched to the car state for the requested level, so level 4
            // sends car4. DestroyEnemyNode sends empty before pooling, so a reused node starts
            // from the empty state.
            node.StateMachine.SendEvent(new ParamEvent<String>(String.Format("car{0}", level)));
            return node;
        }

        public Node CreateEnemyBulletNode()
        {
            return _enemyBulletPool.TakeNode();
        }

        public void DestroyEnemyBulletNode(Node node)
        {
            _enemyBulletPool.PutNode(node);
        }

        public Node CreateBulletNode(int level)
        {
            Node node = _bulletPool.TakeNode();
            // Sends the state named bullet_ plus the level, so level 1 sends bullet_1;
            // DestroyBulletNode sends empty before the node goes back.
            node.StateMachine.SendEvent(new ParamEvent<String>(String.Format("bullet_{0}", level)));
            return node;
        }

		public void DestroyEnemyNode(Node node)
		{
			node.StateMachine.SendEvent(new ParamEvent<String>("empty"));
			_enemyPool.PutNode(node);
		}


        public Node CreateExplosionNode()
        {
            Node node = _explosionPool.TakeNode();
            return node;
        }

		public void DestroyExplosionNode(Node node)
		{
		    node.StateMachine.SendEvent(new ParamEvent<String>("empty"));
			_explosionPool.PutNode(node);
		}


		public void DestroyBulletNode(Node node)
		{
            node.StateMachine.SendEvent(new ParamEvent<String>("empty"));
            _bulletPool.PutNode(node);
		}

        public Node CreateBarrierNode()
        {
            return _barrierPool.TakeNode();
        }

        public Node CreateBarrierTileNode()
        {
            return _barrierTilePool.TakeNode();
        }

        /// <summary>
        /// Barrier, tile, powerup, coin, booster and missile nodes go back to their pools with no
        /// state event, so they come out again in whatever state they were left.
        /// </summary>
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

        public bool HasKingCoin
        {
            get { return _hasKingCoin; }
        }

        /// <summary>
        /// Callers can check HasKingCoin first; when it is false, this pool holds no preloaded
        /// nodes.
        /// </summary>
        public Node CreateKingCoinNode()
        {
            return _kingCoinPool.TakeNode();
        }

        public void DestroyCoinNode(Node node)
        {
            _coinPool.PutNode(node);
        }

        public void DestroyKingCoinNode(Node node)
        {
            _kingCoinPool.PutNode(node);
        }

        public Node CreateBoosterNode()
        {
            return _boosterPool.TakeNode();
        }

        public void DestroyBoosterNode(Node node)
        {
            _boosterPool.PutNode(node);
        }

        public Node CreateMissileWarningNode()
        {
            return _missileWarningPool.TakeNode();
        }

        public void DestroyMissileWarningNode(Node node)
        {
            _missileWarningPool.PutNode(node);
        } 
        
        public Node CreateMissileNode()
        {
            return _missilePool.TakeNode();
        }

        public void DestroyMissileNode(Node node)
        {
            _missilePool.PutNode(node);
        }

        public Node CreateMoneyVanNode()
        {
            Node node = _moneyVanPool.TakeNode();
            // Money van, gas truck and drone nodes are switched to the car state on every take;
            // only the drone is sent empty again on release.
            node.StateMachine.SendEvent(new ParamEvent<String>("car"));
            return node;
        }

        public void DestroyMoneyVanNode(Node node)
        {
            _moneyVanPool.PutNode(node);
        }

        public Node CreateGasTruckNode()
        {
            Node node = _gusTrackPool.TakeNode();
            node.StateMachine.SendEvent(new ParamEvent<String>("car"));
            return node;
        }

        public void DestroyGasTruckNode(Node node)
        {
            _gusTrackPool.PutNode(node);
        } 
        
        public Node CreateSpecialEnemyNode()
        {
            // Sends car0 and then empty, in that order, so the node is handed out in the empty
            // state after passing through car0.
            Node node = _specialEnemyPool.TakeNode();
            node.StateMachine.SendEvent(new ParamEvent<String>("car0"));
            node.StateMachine.SendEvent(new ParamEvent<String>("empty"));
            return node;
        }

        public void DestroySpecialEnemyNode(Node node)
        {
            _specialEnemyPool.PutNode(node);
        }

        public Node CreateDailyDroneNode()
        {
            Node node = _dailyDronePool.TakeNode();
            node.StateMachine.SendEvent(new ParamEvent<String>("car"));
            return node;
        }

        public void DestroyDailyDroneNode(Node node)
        {
            node.StateMachine.SendEvent(new ParamEvent<String>("empty"));
            _dailyDronePool.PutNode(node);
        }

        public Node CreateRivalVehicleNode()
        {
            Node node = _rivalVehiclePool.TakeNode();
            return node;
        }

        public Node CreateRivalPowerUp()
        {
            Node node = _rivalPool.TakeNode();
            // Rival powerups are switched to the player state on take and returned with no state
            // event.
            node.StateMachine.SendEvent(new ParamEvent<String>("player"));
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

        public void DestroyPlayerVehicleNode(Node node, int vehicleId)
        {
            NodePool playerVehiclePool = _playerVehiclePools[vehicleId];
            playerVehiclePool.PutNode(node);
        }

        /// <summary>
        /// Sound and music nodes are loaded fresh on every call from the level manager, like the
        /// screen nodes.
        /// </summary>
        public Node CreateSoundsNode()
        {
            Node node = _levelContentManager.Load<Node>("sound_fx.scene");
            node.Initialize();
            return node;
        }

        public Node CreateMusicNode()
        {
            Node node = _levelContentManager.Load<Node>("sound_music.scene");
            node.Initialize();
            return node;
        }
    }
}
