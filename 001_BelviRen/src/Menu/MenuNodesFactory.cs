/*
 * Loads menu, popup and overlay scene nodes from a tree of content managers, one root plus six
 * children, each built from its own zip archive under "/lobby/". The constructor loads and
 * initializes a handful of nodes once and keeps them; their Create or Get methods restart the
 * state machine and hand out the same instance, and their Destroy methods do nothing. Most other
 * methods load and initialize a fresh node on each call, and the matching Destroy method disposes
 * it. Destroy disposes the root manager, and CreateScrollBarNode needs the game stored at the end
 * of Create.
 */
using MetroLog;
using Pulse;
using Pulse.Renderers;
using Pulse.Scene;
using Pulse.Content;

namespace BelviRen.Menu
{
    public class MenuNodesFactory
    {
        /// <summary>
        /// Shared by all instances; used only to record each scene loaded in Create.
        /// </summary>
        private static readonly ILogger Log =
            LogManagerFactory.DefaultLogManager.GetLogger("MenuNodesFactory");

        /// <summary>
        /// Parent of the other six managers, which Create attaches as children; Destroy disposes
        /// only this one.
        /// </summary>
        private IContentManager _root;
        private IContentManager _lobby;
        private IContentManager _popups;
        IContentManager _spinWheel;

        IContentManager _debug;
        IContentManager _toasts;
        IContentManager _introVideo;

        /// <summary>
        /// These cached nodes are loaded once in Create and reused, so two callers of the same
        /// Create or Get method receive the same object.
        /// </summary>
        Node _pauseNode;
        Node _raceSummary;
        Node _saveRacePopup;
        Node _bragPopup;
        Node _saveCarUserPopup;

        /// <summary>
        /// Built directly in Create from the game, the root manager and 0.8f, not loaded from an
        /// archive.
        /// </summary>
        Node _fogging;
        Node _loading;
        /// <summary>
        /// Overwritten by each CreateStageItemNode call, so it holds only the most recently loaded
        /// item.
        /// </summary>
        Node _stageSelectorItem;

        /// <summary>
        /// Cached like the nodes above and handed out by GetGasStationLabelNode.
        /// </summary>
        Node _gasStationLableNode;

        /// <summary>
        /// Supplies BuildContentManager for the seven managers made in Create.
        /// </summary>
        readonly ResourceProvider _resourceProvider;
        /// <summary>
        /// Assigned at the end of Create and read by CreateScrollBarNode.
        /// </summary>
        private Game _game;

        public MenuNodesFactory(Game game, ResourceProvider resourceProvider)
        {
            // Must be assigned before Create runs, because Create builds every manager through it.
            _resourceProvider = resourceProvider;
            Create(game);
        }

        private void Create(Game game)
        {


            // Each call passes the game, a manager name, the shared "/lobby/" path and an archive
            // name; only the name and archive differ between the seven managers.
            var root = _resourceProvider.BuildContentManager(game, "common", "/lobby/", "common.zip");
            var lobby = _resourceProvider.BuildContentManager(game, "lobby", "/lobby/", "lobby.zip");
            var debugNodes = _resourceProvider.BuildContentManager(game, "debug", "/lobby/", "debug.zip");
            var popups = _resourceProvider.BuildContentManager(game, "popups", "/lobby/", "popups.zip");
            var toasts = _resourceProvider.BuildContentManager(game, "toasts", "/lobby/", "toasts.zip");
            var spinWheel = _resourceProvider.BuildContentManager(game, "spin_wheel", "/lobby/", "spin_wheel.zip");
            var introVideo = _resourceProvider.BuildContentManager(game, "video", "/lobby/", "video.zip");
            // Attaches all six managers under the root manager.
            root.AddChild(lobby);
            root.AddChild(popups);
            root.AddChild(debugNodes);
            root.AddChild(toasts);
            root.AddChild(spinWheel);
            root.AddChild(introVideo);

           
            // The fields must be set before the scene loads below, because those loads go through
            // _lobby and _popups.
            _root = root;
            _lobby = lobby;
            _debug = debugNodes;
            _popups = popups;
            _toasts = toasts;
            _spinWheel = spinWheel;
            _introVideo = introVideo;

            /*Loading node*/
            _pauseNode = _lobby.Load<Node>("pause.scene");
            // Initialize runs once here; later hand-outs call only RestartStateMachine on this
            // same node.
            _pauseNode.Initialize();
            Log.Info("Scene initialized : pause.scene");

            _raceSummary = _lobby.Load<Node>("summary.scene");
            _raceSummary.Initialize();
            Log.Info("Scene initialized : summary.scene");

            // Both save popups are cached so CreateSaveRaceNode can return either one without
            // loading.
            _saveRacePopup = _popups.Load<Node>("saveCar.scene");
            _saveRacePopup.Initialize();
            Log.Info("Scene initialized : saveCar.scene");

            _saveCarUserPopup = _popups.Load<Node>("saveCarUser.scene");
            _saveCarUserPopup.Initialize();
            Log.Info("Scene initialized : saveCarUser.scene");

            _bragPopup = _popups.Load<Node>("brag.scene");
            // brag.scene is the only load in Create with a null check: if it yields null, the
            // field stays null, nothing is initialized or logged, and GetBragPopupNode returns
            // null.
            if (_bragPopup != null)
            {
                _bragPopup.Initialize();
                Log.Info("Scene initialized : brag.scene");
            }

            _loading = _lobby.Load<Node>("loading.scene");
            _loading.Initialize();
            Log.Info("Scene initialized : loading.scene");

            _gasStationLableNode = _popups.Load<Node>("gasLable.scene");
            _gasStationLableNode.Initialize();
            Log.Info("Scene initialized : gasLable.scene");

            // Takes the root manager rather than one of its children.
            _fogging = new Common.FoggingNode(game, root, 0.8f);

            _game = game;
        }

        /// <summary>
        /// Only the root manager is disposed here; nodes handed out by this class are not disposed
        /// by this method.
        /// </summary>
        public void Destroy()
        {
            _root.Dispose();
        }

        public Node GetLoadingNode()
        {
            return _loading;
        }

        public Node GetFoggingNode()
        {
            return _fogging;
        }

        /// <summary>
        /// Restarts the state machine of the single cached summary node and returns it, so each
        /// caller gets the same object.
        /// </summary>
        public Node CreateRaceSummaryNode()
        {
            _raceSummary.RestartStateMachine();
            return _raceSummary;
        }

        public Node CreatePauseNode()
        {
            _pauseNode.RestartStateMachine();
            return _pauseNode;
        }

        /// <summary>
        /// true selects the cached saveCarUser.scene node and false the cached saveCar.scene node;
        /// either one is restarted before it is returned.
        /// </summary>
        public Node CreateSaveRaceNode(bool isUserSaveRacePopup)
        {
            if (isUserSaveRacePopup)
            {
                _saveCarUserPopup.RestartStateMachine();
                return _saveCarUserPopup;
            }
            else
            {
                _saveRacePopup.RestartStateMachine();
                return _saveRacePopup;
            }
        }

        /// <summary>
        /// No restart, unlike the other cached nodes, and this can be null (see Create).
        /// </summary>
        public Node GetBragPopupNode()
        {
            return _bragPopup;
        }

        /// <summary>
        /// Empty because the brag node is cached and reused.
        /// </summary>
        public void DestroyBragNode(Node node)
        {
        }

        /// <summary>
        /// Loads and initializes a new instance on each call; the caller passes it to
        /// DestroyLooserPopupNode to dispose it.
        /// </summary>
        public Node GetLooserPopupNode()
        {
            var looserPopup = _popups.Load<Node>("loser.scene");
            looserPopup.Initialize();
            return looserPopup;
        }

        /// <summary>
        /// New instance on each call, disposed through DestroyGasStationNode.
        /// </summary>
        public Node GetGasStationNode()
        {
            var gasStationNode = _popups.Load<Node>("gasStation.scene");
            gasStationNode.Initialize();
            return gasStationNode;
        }

        public void DestroyLooserPopupNode(Node node)
        {
            node.Dispose();
        }

        public void DestroyGasStationNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Returns the cached label node after restarting it, so DestroyGasStationLabelNode has
        /// nothing to release.
        /// </summary>
        public Node GetGasStationLabelNode()
        {
            _gasStationLableNode.RestartStateMachine();
            return _gasStationLableNode;
        }

        public void DestroyGasStationLabelNode(Node node)
        {
        }

        public Node CreateFreeLivesNode()
        {
            var freeLivesNode = _popups.Load<Node>("freeLives.scene");
            freeLivesNode.Initialize();
            return freeLivesNode;
        }

        public Node CreateFreeLiveForVideoNode()
        {
            var freeLivesNode = _popups.Load<Node>("freeLivesWatch.scene");
            freeLivesNode.Initialize();
            return freeLivesNode;
        }
        public void DestroyFreeLiveForVideoNode(Node node)
        {
            node.Dispose();
        }

        public void DestroyFreeLivesNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Empty because the pause node is cached and reused.
        /// </summary>
        public void DestroyPauseNode(Node node)
        {
        }

        /// <summary>
        /// Empty because the summary node is cached and reused.
        /// </summary>
        public void DestroyRaceSummaryNode(Node node)
        {
        }

        /// <summary>
        /// Loads a new main.scene from the lobby manager on each call.
        /// </summary>
        public Node CreateLobbyNode()
        {
            var lobbyNode = _lobby.Load<Node>("main.scene");
            lobbyNode.Initialize();
            return lobbyNode;
        }

        /// <summary>
        /// Disposes whatever node it is given.
        /// </summary>
        public void DestroyStageSelectNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Loads from the debug manager and skips Initialize, and each call overwrites
        /// _stageSelectorItem.
        /// </summary>
        public Node CreateStageItemNode()
        {
            _stageSelectorItem = _debug.Load<Node>("sceneStageSelectorItem.scene");
            return _stageSelectorItem;
        }

        public void DestroyStageItemNode(Node node)
        {
            node.Dispose();
        }




        /// <summary>
        /// Loads a new top bar from the lobby manager on each call.
        /// </summary>
        public Node CreateTopBarNode()
        {
            var node = _lobby.Load<Node>("topBar.scene");
            node.Initialize();

            return node;
        }

        /// <summary>
        /// Empty because both save popups are cached and reused.
        /// </summary>
        public void DestroySaveRaceNode(Node node)
        {
        }

        public Node CreateLevelUpPopup()
        {
            Node popup = _popups.Load<Node>("levelUp.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyLevelUpPopup(Node node)
        {
            node.Dispose();
        }

        public Node CreateShopNode()
        {
            Node shop = _lobby.Load<Node>("shop.scene");
            shop.Initialize();
            return shop;
        }

        public void DestroyShopNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// nodeName is inserted into "get{0}.scene" and loaded from the lobby manager, e.g. "Coins"
        /// gives "getCoins.scene".
        /// </summary>
        public Node CreateExchangeNode(string nodeName)
        {
            Node exchange = _lobby.Load<Node>(string.Format("get{0}.scene", nodeName));
            exchange.Initialize();
            return exchange;

        }

        public void DestroyExchangeNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// The car number is inserted into "car{0}.scene", e.g. 3 gives "car3.scene" from the lobby
        /// manager.
        /// </summary>
        public Node CreateCarNode(int car)
        {
            Node saveCarPopup = _lobby.Load<Node>(string.Format("car{0}.scene", car));
            saveCarPopup.Initialize();
            return saveCarPopup;
        }

        public void DestroyCarNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Uses popups' getCoins.scene, a different manager from the one CreateExchangeNode loads
        /// from.
        /// </summary>
        public Node CreateOutOfCoinsPopupNode()
        {
            Node outOfCoinsPopup = _popups.Load<Node>("getCoins.scene");
            outOfCoinsPopup.Initialize();
            return outOfCoinsPopup;
        }

        public void DestroyOutOfCoinsPopupNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateOutOfLivesPopupNode()
        {
            Node outOfLivesPopup = _popups.Load<Node>("getLives.scene");
            outOfLivesPopup.Initialize();
            return outOfLivesPopup;
        }

        public void DestroyOutOfLivesPopupNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateOutOfGemsPopupNode()
        {
            Node outOfGemsPopup = _popups.Load<Node>("needGems.scene");
            outOfGemsPopup.Initialize();
            return outOfGemsPopup;
        }

        public void DestroyOutOfGemsPopupNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateSettingsPopupNode()
        {
            Node settingsPopup = _lobby.Load<Node>("settings.scene");
            settingsPopup.Initialize();
            return settingsPopup;
        }

        public void DestroySettingsPopupNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// A new row node per call, so a list can hold many at once.
        /// </summary>
        public Node CreateLeaderBoardItemView()
        {
            var rankTextNode = _lobby.Load<Node>("playerScore.scene");
            rankTextNode.Initialize();
            return rankTextNode;
        }

        public Node CreateFriendAvatarNode()
        {
            var node = _lobby.Load<Node>("friendsAvatar.scene");
            node.Initialize();
            return node;
        }

        /// <summary>
        /// Loads a new player_stats.scene node from the popups manager on each call.
        /// </summary>
        public Node CreateRewardItemView()
        {
            var rankTextNode = _popups.Load<Node>("player_stats.scene");
            rankTextNode.Initialize();
            return rankTextNode;
        }

        public Node CreateInviteFriendsItemView()
        {
            var rankTextNode = _popups.Load<Node>("playerInvite.scene");
            rankTextNode.Initialize();
            return rankTextNode;
        }

        public Node CreateStartScreenNode()
        {
            var startScreenPopup = _popups.Load<Node>("startScreen.scene");
            startScreenPopup.Initialize();
            return startScreenPopup;
        }

        public void DestroyStartScreenNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateInviteFriendsNode()
        {
            var inviteFriendsPopup = _popups.Load<Node>("inviteFriends.scene");
            inviteFriendsPopup.Initialize();
            return inviteFriendsPopup;
        }

        public void DestroyInviteFriendsNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Loads from the toasts manager, not popups.
        /// </summary>
        public Node CreateToastsNode()
        {
            var toastPopup = _toasts.Load<Node>("screenNode.toasts.scene");
            toastPopup.Initialize();
            return toastPopup;
        }
        public Node CreateYouSureNode()
        {
            var youSurePopup = _popups.Load<Node>("youSure.scene");
            youSurePopup.Initialize();
            return youSurePopup;
        }

        public void DestroyYouSureNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// The scene file is "opps.scene".
        /// </summary>
        public Node CreateOopsNode()
        {
            var oopsPopup = _popups.Load<Node>("opps.scene");
            oopsPopup.Initialize();
            return oopsPopup;
        }

        public Node CreateIvitaionFailedNode()
        {
            var popup = _popups.Load<Node>("sorry.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyIvitaionFailedNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateMessageSentNode()
        {
            var popup = _popups.Load<Node>("sentMassage.scene");
            popup.Initialize();
            return popup;
        }

        public Node CreateNoVideosNode()
        {
            var popup = _popups.Load<Node>("noVideo.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyNoVideosNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateFreeCoinsNode()
        {
            var popup = _popups.Load<Node>("freeCoins.scene");
            popup.Initialize();
            return popup;
        }

        public Node CreateUnlockNode()
        {
            var popup = _popups.Load<Node>("unlock.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyUnlockNode(Node node)
        {
            node.Dispose();
        }

        public void DestroyFreeCoinsNode(Node node)
        {
            node.Dispose();
        }

        public void DestroyOopsNode(Node node)
        {
            node.Dispose();
        }

        public void DestroyMessageSentNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateRateUsNode()
        {
            var popup = _popups.Load<Node>("rateUs.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyRateUsNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateUpgradeCarNode()
        {
            var popup = _popups.Load<Node>("upgradeYourCar.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyUpgradeCarNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Loads deprecadet.scene from the popups manager.
        /// </summary>
        public Node CreateForceUpgradeNode()
        {
            var popup = _popups.Load<Node>("deprecadet.scene");
            popup.Initialize();
            return popup;
        }

        /// <summary>
        /// Disposes whatever node it is given.
        /// </summary>
        public void DestroyUpdateNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateTutorialNode()
        {
            // Loads from the toasts manager, like CreateToastsNode.
            var popup = _toasts.Load<Node>("screenNode.tuttorial.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyTutorialNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateBeSocialNode()
        {
            var popup = _popups.Load<Node>("fbGift.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyBeSocialNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateWeeklyRewardsNode()
        {
            var popup = _popups.Load<Node>("weeklyRewards.scene");
            popup.Initialize();
            return popup;
        }

        public void DestroyWeeklyRewardsNode(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// name is used as the full scene path with no suffix added, e.g. "pay.scene" is loaded as
        /// given.
        /// </summary>
        public Node CreatePaymentNode(string name)
        {
            var node = _popups.Load<Node>(name);
            node.Initialize();
            return node;
        }

        public void DestroyPaymentNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateDoubleCoinsNode()
        {
            var popup = _popups.Load<Node>("doubleCoins.scene");
            popup.Initialize();
            return popup;
        }

        public Node CreateSoundNode()
        {
            var node = _lobby.Load<Node>("sound_fx.scene");
            node.Initialize();
            return node;
        }

        public Node CreateMusicNode()
        {
            var node = _lobby.Load<Node>("sound_music.scene");
            node.Initialize();
            return node;
        }

        /// <summary>
        /// id is put into the file name, e.g. 2 gives "screenNode.onboard2.scene".
        /// </summary>
        public Node CreateOnBoardNode(int id)
        {
            var node = _lobby.Load<Node>($"screenNode.onboard{id}.scene");
            node.Initialize();
            return node;
        }

        public Node CreatePrivacyNode()
        {
            var node = _lobby.Load<Node>("screenNode.privacy.scene");
            node.Initialize();
            return node;
        }

        /// <summary>
        /// The only method that loads from the spin-wheel manager.
        /// </summary>
        public Node CreateSpinToWinNode()
        {
            var node = _spinWheel.Load<Node>("sector.scene");
            node.Initialize();
            return node;
        }

        public void DestroySpinToWinNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateChallengeNode()
        {
            var node = _lobby.Load<Node>("challengeComplete.scene");
            node.Initialize();
            return node;
        }

        public void DestroyChallengeNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateDailyPrizeNode()
        {
            var node = _lobby.Load<Node>("dailyPrize.scene");
            node.Initialize();
            return node;
        }

        public void DestroyDailyPrizeNode(Node node)
        {
            node.Dispose();
        }

        public Node CreateSkipChallenge()
        {
            var node = _popups.Load<Node>("skipChallenge.scene");
            node.Initialize();
            return node;
        }

        public void DestroySkipChallenge(Node node)
        {
            node.Dispose();
        }

        /// <summary>
        /// Finds the "scrol_png" sprite inside the given node, hides it, sets its renderer to
        /// stretch by borders, and gives that renderer to a new vertical scroll bar with auto
        /// style; the scroll bar uses _game, which Create sets.
        /// </summary>
        public ScrollBarNode CreateScrollBarNode(Node node)
        {
            var scrollDrawer = node.FindById<SpriteNode>("scrol_png");
            scrollDrawer.Visible = false;
            scrollDrawer.NormalSpriteRenderer.StretchMode = StretchMode.Borders;
            var scrollBar = new ScrollBarNode(_game, null, scrollDrawer.NormalSpriteRenderer, Direction.Vertical);
            scrollBar.Style = ScrollBarStyle.Auto;
            return scrollBar;
        }

        public Node CreatePlayerNode()
        {
            var node = _lobby.Load<Node>("mashineAvatar.scene");
            node.Initialize();
            return node;
        }

        /// <summary>
        /// Loads spinWheel.scene from popups, not from the spin-wheel manager.
        /// </summary>
        public Node CreateYouWonPopup()
        {
            var node = _popups.Load<Node>("spinWheel.scene");
            node.Initialize();
            return node;
        }

        /// <summary>
        /// Loads from the video manager.
        /// </summary>
        public Node CreateIntroVideoNode()
        {
            var node = _introVideo.Load<Node>("video.scene");
            // Leave node not initialized to prevent VideoPlayerNode.Initialize execution
            return node;
        }

        public void DestroyYouWonPopup(Node node)
        {
            node.Dispose();
        }
    }
}
