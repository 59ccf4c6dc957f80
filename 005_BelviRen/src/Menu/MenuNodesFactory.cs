/*
 * Builds a tree of content managers from bundles under "/lobby/", loads a few scenes once into
 * cached nodes, and then hands out menu nodes on request. Create must run before any getter,
 * because every manager and cached node is assigned there. Cached nodes are shared: their Get or
 * Create method restarts the node's state machine and returns the same instance, and the matching
 * Destroy methods shown for them are empty. Other scenes are loaded fresh on each call through
 * LoadSceneAndInit, and their Destroy methods dispose the node, so each such node belongs to the
 * caller until it is passed back. Destroy disposes only the root manager, under which all other
 * managers were attached.
 */
using System;
using Autofac;
using MetroLog;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Input;
using Pulse.Scene;
using Pulse.Utils;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Lobby;
using static BelviRen.Lobby.OnBoarding;
using BelviRen.Payments;
using Pulse.Renderers;

namespace BelviRen.Menu {
    public class MenuNodesFactory {



        /// <summary>
        /// Used only by Create, to log each cached scene after it is initialized.
        /// </summary>
        private static readonly MetroLog.ILogger Log = MetroLog.LogManagerFactory.DefaultLogManager.GetLogger("MenuNodesFactory");

        //base content managers
        private IContentManager _root;
        /// <summary>
        /// Child managers of _root, one per bundle; every Load in this class reads through one of
        /// these or through _root's children, never through _root itself.
        /// </summary>
        private IContentManager _lobby;
        private IContentManager _popups;
        private IContentManager _spinWheel;
        private IContentManager _debug;
        private IContentManager _toasts;
        private IContentManager _introVideo;
        private IContentManager _tutorial;

        //static cached nodes
        private Node _pauseNode, _raceSummary, _continuePopup /* normal popup */, _bragPopup, _rivalContinuePopup /* popup for rival */;
        /// <summary>
        /// Filled once in Create and reused, except _stageSelectorItem, which CreateStageItemNode
        /// overwrites on each call so it holds only the latest node.
        /// </summary>
        private Node _fogging, _loading,
            _stageSelectorItem, _gasStationLableNode;

        /// <summary>
        /// Supplies BuildContentManager; the factory keeps no other link to where bundles come
        /// from.
        /// </summary>
        private readonly ResourceProvider _resourceProvider;
        private Game _game;

        /// <summary>
        /// Only stores its arguments; nothing is loaded until Create is called.
        /// </summary>
        public MenuNodesFactory(Game game, ResourceProvider resourceProvider) {
            _resourceProvider = resourceProvider;
            _game = game;
        }

        /// <summary>
        /// Call once before any other member; calling it again builds a second set of managers and
        /// overwrites every field, leaving the first set undisposed by Destroy.
        /// </summary>
        public void Create() {
            var common=_resourceProvider.BuildContentManager(_game, "common", "/lobby/", "common.bip");

            var lobby = _resourceProvider.BuildContentManager(_game, "lobby", "/lobby/", "lobby.bip");

            var tutorial = _resourceProvider.BuildContentManager(_game, "tutorial", "/lobby/", "tutorial.bip");

            var debug = _resourceProvider.BuildContentManager(_game, "debug", "/lobby/", "debug.bip");

            var popups = _resourceProvider.BuildContentManager(_game, "popups", "/lobby/", "popups.bip");

            var toasts = _resourceProvider.BuildContentManager(_game, "toasts", "/lobby/", "toasts.bip");

            var spinWheel = _resourceProvider.BuildContentManager(_game, "spin_wheel", "/lobby/", "spin_wheel.bip");

            var video = _resourceProvider.BuildContentManager(_game, "video", "/lobby/", "video.bip");

            // Attaching every bundle manager under common makes _root the single object that
            // Destroy disposes.
            common.AddChild(lobby);
            common.AddChild(tutorial);
            common.AddChild(popups);
            common.AddChild(debug);
            common.AddChild(toasts);
            common.AddChild(spinWheel);
            common.AddChild(video);

            _root = common;
            _lobby = lobby;
            _tutorial = tutorial;
            _debug = debug;
            _popups = popups;
            _toasts = toasts;
            _spinWheel = spinWheel;
            _introVideo = video;

            // Each cached scene is loaded and initialized only here; later getters restart its
            // state machine instead of reloading it.
            _pauseNode = _lobby.Load<Node>("pause.scene");
            _pauseNode.Initialize();

            Log.Info("Scene initialized : pause.scene");

            _raceSummary = _lobby.Load<Node>("summary.scene");
            _raceSummary.Initialize();

            Log.Info("Scene initialized : summary.scene");

            _continuePopup = _popups.Load<Node>("saveCar.scene");
            _continuePopup.Initialize();

            Log.Info("Scene initialized : saveCar.scene");

            _rivalContinuePopup = _popups.Load<Node>("saveCarUser.scene");
            _rivalContinuePopup.Initialize();

            Log.Info("Scene initialized : saveCarUser.scene");

            _bragPopup = _popups.Load<Node>("brag.scene");
            // brag.scene is the only cached scene checked for null: if Load returns null,
            // initialization is skipped and GetBragPopupNode later returns null, so callers must
            // handle that.
            if (_bragPopup != null) {
                _bragPopup.Initialize();
                Log.Info("Scene initialized : brag.scene");
            }

            _loading = _lobby.Load<Node>("loading.scene");
            _loading.Initialize();

            Log.Info("Scene initialized : loading.scene");

            _gasStationLableNode = _popups.Load<Node>("gasLable.scene");
            _gasStationLableNode.Initialize();

            Log.Info("Scene initialized : gasLable.scene");

            // Built in code rather than from a scene file, against the common manager, with 0.8f
            // passed straight through.
            _fogging = new FoggingNode(_game, common, 0.8f);
        }

        /// <summary>
        /// Only the root manager is disposed here; nodes handed out earlier and not yet passed to a
        /// Destroy method are not touched.
        /// </summary>
        public void Destroy() {
            _root.Dispose();
        }

        /// <summary>
        /// Returns the cached node as it is, without restarting its state machine, unlike
        /// CreatePauseNode or CreateRaceSummaryNode.
        /// </summary>
        public Node GetLoadingNode() {
            return _loading;
        }

        public Node GetFoggingNode() {
            return _fogging;
        }

        /// <summary>
        /// The same node is returned on every call, so its state machine is restarted to begin from
        /// its initial state rather than where the last use left it.
        /// </summary>
        public Node CreateRaceSummaryNode() {
            _raceSummary.RestartStateMachine();
            return _raceSummary;
        }

        public Node CreatePauseNode() {
            _pauseNode.RestartStateMachine();
            return _pauseNode;
        }

        /// <summary>
        /// Both choices are cached nodes loaded in Create; true selects saveCarUser.scene, false
        /// selects saveCar.scene.
        /// </summary>
        public Node CreateContinueNode(bool isRivalContinuePopup) {
            if (isRivalContinuePopup) {
                _rivalContinuePopup.RestartStateMachine();
                return _rivalContinuePopup;
            }

            _continuePopup.RestartStateMachine();
            return _continuePopup;
        }

        /// <summary>
        /// May be null when brag.scene did not load in Create; no state-machine restart is done
        /// here.
        /// </summary>
        public Node GetBragPopupNode() {
            return _bragPopup;
        }

        /// <summary>
        /// Empty because the brag node is cached and stays owned by the factory.
        /// </summary>
        public void DestroyBragNode(Node node) {
        }

        /// <summary>
        /// A new instance on each call; pass it to DestroyLooserPopupNode, which disposes it.
        /// </summary>
        public Node GetLooserPopupNode() {
            return LoadSceneAndInit(_popups, "loser.scene");
        }

        /// <summary>
        /// Loads the same gasStation.scene as GetGasStationNode, as a separate fresh instance.
        /// </summary>
        public Node GetScrolledGasStationNode() {
            return GetGasStationNode();
        }

        public void DestroyScrolledGasStationNode(Node node) {
            node.Dispose();
        }

        public Node GetGasStationNode() {
            return LoadSceneAndInit(_popups, "gasStation.scene");
        }

        public void DestroyLooserPopupNode(Node node) {
            node.Dispose();
        }

        public void DestroyGasStationNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// Cached node from Create, restarted so it starts again from its initial state;
        /// DestroyGasStationLabelNode below does nothing for it.
        /// </summary>
        public Node GetGasStationLabelNode() {
            _gasStationLableNode.RestartStateMachine();
            return _gasStationLableNode;
        }

        public void DestroyGasStationLabelNode(Node node) {
        }

        public Node CreateFreeLivesNode() {
            return LoadSceneAndInit(_popups, "freeLives.scene");
        }

        public Node CreateFreeLiveForVideoNode() {
            return LoadSceneAndInit(_popups, "freeLivesWatch.scene");
        }

        public void DestroyFreeLiveForVideoNode(Node node) {
            node.Dispose();
        }

        public void DestroyFreeLivesNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// Empty because the pause node is cached; disposing it would break later CreatePauseNode
        /// calls.
        /// </summary>
        public void DestroyPauseNode(Node node) {
        }

        public void DestroyRaceSummaryNode(Node node) {
        }

        public Node CreateLobbyNode() {
            return LoadSceneAndInit(_lobby, "main.scene");
        }

        public void DestroyStageSelectNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// Unlike most creators this loads without Initialize and without LoadSceneAndInit, and it
        /// overwrites _stageSelectorItem on every call.
        /// </summary>
        public Node CreateStageItemNode() {
            _stageSelectorItem = _debug.Load<Node>("sceneStageSelectorItem.scene");
            return _stageSelectorItem;
        }

        public void DestroyStageItemNode(Node node) {
            node.Dispose();
        }

        public Node CreateTopBarNode() {
            return LoadSceneAndInit(_lobby, "topBar.scene");
        }


        public void DestroySaveRaceNode(Node node) {
        }

        public Node CreateLevelUpPopup() {
            return LoadSceneAndInit(_popups, "levelUp.scene");
        }

        public void DestroyLevelUpPopup(Node node) {
            node.Dispose();
        }

        public Node CreateShopNode() {
            return LoadSceneAndInit(_lobby, "shop.scene");
        }

        public Node CreateShopCarItemNode() {
            return LoadSceneAndInit(_lobby, "shopShields.scene");
        }

        public void DestroyShopNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// The scene name is built from the argument: nodeName "Coins" gives "getCoins.scene", read
        /// through the lobby manager rather than the popups manager.
        /// </summary>
        public Node CreateExchangeNode(string nodeName) {
            var sceneName = string.Format("get{0}.scene", nodeName);
            return LoadSceneAndInit(_lobby, sceneName);
        }

        public void DestroyExchangeNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// The car number is placed in the file name: car 3 loads "car3.scene" from the lobby
        /// bundle.
        /// </summary>
        public Node CreateCarNode(int car) {
            string sceneName = string.Format("car{0}.scene", car);
            return LoadSceneAndInit(_lobby, sceneName);
        }

        public void DestroyCarNode(Node node) {
            node.Dispose();
        }

        public Node CreateOutOfCoinsPopupNode() {
            return LoadSceneAndInit(_popups, "getCoins.scene");
        }

        public void DestroyOutOfCoinsPopupNode(Node node) {
            node.Dispose();
        }

        public Node CreateOutOfLivesPopupNode() {
            return LoadSceneAndInit(_popups, "getLives.scene");
        }

        public void DestroyOutOfLivesPopupNode(Node node) {
            node.Dispose();
        }

        public Node CreateOutOfGemsPopupNode() {
            return LoadSceneAndInit(_popups, "needGems.scene");
        }

        public void DestroyOutOfGemsPopupNode(Node node) {
            node.Dispose();
        }

        public Node CreateSettingsPopupNode() {
            return LoadSceneAndInit(_lobby, "settings.scene");
        }

        public void DestroySettingsPopupNode(Node node) {
            node.Dispose();
        }

        public Node CreateLeaderBoardItemView() {
            return LoadSceneAndInit(_lobby, "playerScore.scene");
        }

        public Node CreateGasStationItemView()
        {
            return LoadSceneAndInit(_popups, "booster.scene");
        }

        public Node CreateFriendAvatarNode() {
            return LoadSceneAndInit(_lobby, "friendsAvatar.scene");
        }

        public Node CreateRewardItemView() {
            return LoadSceneAndInit(_popups, "player_stats.scene");
        }

        public Node CreateContestRewardItemView() {
            return LoadSceneAndInit(_popups, "player_kings.scene");
        }

        public Node CreateInviteFriendsItemView() {
            return LoadSceneAndInit(_popups, "playerInvite.scene");
        }

        public Node CreateStartScreenNode() {
            return LoadSceneAndInit(_popups, "startScreen.scene");
        }

        public void DestroyStartScreenNode(Node node) {
            node.Dispose();
        }

        public Node CreateInviteFriendsNode() {
            return LoadSceneAndInit(_popups, "inviteFriends.scene");
        }

        public void DestroyInviteFriendsNode(Node node) {
            node.Dispose();
        }

        public Node CreateToastsNode() {
            return LoadSceneAndInit(_toasts, "screenNode.toasts.scene");
        }

        public Node CreateYouSureNode() {
            return LoadSceneAndInit(_popups, "youSure.scene");
        }

        public void DestroyYouSureNode(Node node) {
            node.Dispose();
        }

        public Node CreateOopsNode() {
            return LoadSceneAndInit(_popups, "opps.scene");
        }

        public Node CreateIvitaionFailedNode() {
            return LoadSceneAndInit(_popups, "sorry.scene");
        }


        public Node CreateTooManyInvitesNode() {
            return LoadSceneAndInit(_popups, "blockInvite.scene");
        }

        public void DestroyIvitaionFailedNode(Node node) {
            node.Dispose();
        }



        public Node CreateMessageSentNode() {
            return LoadSceneAndInit(_popups, "sentMassage.scene");
        }

        public Node CreateNoVideosNode() {
            return LoadSceneAndInit(_popups, "noVideo.scene");
        }

        public void DestroyNoVideosNode(Node node) {
            node.Dispose();
        }

        public Node CreateFreeCoinsNode() {
            return LoadSceneAndInit(_popups, "freeCoins.scene");
        }

        public Node CreateUnlockNode() {
            return LoadSceneAndInit(_popups, "unlock.scene");
        }

        public void DestroyUnlockNode(Node node) {
            node.Dispose();
        }

        public void DestroyFreeCoinsNode(Node node) {
            node.Dispose();
        }

        public void DestroyOopsNode(Node node) {
            node.Dispose();
        }

        public void DestroyMessageSentNode(Node node) {
            node.Dispose();
        }

        public Node CreateRateUsNode() {
            return LoadSceneAndInit(_popups, "rateUs.scene");
        }

        public void DestroyRateUsNode(Node node) {
            node.Dispose();
        }

        public Node CreateUpgradeCarNode() {
            return LoadSceneAndInit(_popups, "upgradeYourCar.scene");
        }

        public void DestroyUpgradeCarNode(Node node) {
            node.Dispose();
        }

        public Node CreateForceUpgradeNode() {
            return LoadSceneAndInit(_popups, "deprecadet.scene");
        }

        public void DestroyUpdateNode(Node node) {
            node.Dispose();
        }

        public Node CreateTutorialNode() {
            return LoadSceneAndInit(_tutorial, "screenNode.tuttorial.scene");
        }

        public void DestroyTutorialNode(Node node) {
            node.Dispose();
        }

        public Node CreateBeSocialNode() {
            return LoadSceneAndInit(_popups, "fbGift.scene");
        }

        public void DestroyBeSocialNode(Node node) {
            node.Dispose();
        }

        public Node CreateWeeklyRewardsNode() {
            return LoadSceneAndInit(_popups, "weeklyRewards.scene");
        }

        public void DestroyWeeklyRewardsNode(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// The argument is used as the whole scene file name, so it must include the ".scene"
        /// suffix.
        /// </summary>
        public Node CreatePaymentNode(string name) {
            return LoadSceneAndInit(_popups, name);
        }

        public void DestroyPaymentNode(Node node) {
            node.Dispose();
        }

        public Node CreateDoubleCoinsNode() {
            return LoadSceneAndInit(_popups, "doubleCoins.scene");
        }

        public Node CreateSoundNode() {
            return LoadSceneAndInit(_lobby, "sound_fx.scene");
        }

        public Node CreateMusicNode() {
            return LoadSceneAndInit(_lobby, "sound_music.scene");
        }

        /// <summary>
        /// The id picks the file through GetOnboardingSceneName, and the scene is read from the
        /// tutorial bundle.
        /// </summary>
        public Node CreateOnBoardNode(int id) {
            var name = GetOnboardingSceneName(id);
            return LoadSceneAndInit(_tutorial, name);
        }

        /// <summary>
        /// Any int can be cast to the enum, so unknown ids still reach the default branch:
        /// GasStation maps to its own file, and an id such as 2 gives "screenNode.onboard2.scene".
        /// </summary>
        private string GetOnboardingSceneName(int id) {
            switch ((OnBoarding.Type) id) {
                case OnBoarding.Type.GasStation:
                    return "onboardGasSt.scene";
                default:
                    return string.Format("screenNode.onboard{0}.scene", id);

            }
        }

        public Node CreatePrivacyNode() {
            return LoadSceneAndInit(_lobby, "screenNode.privacy.scene");
        }

        public Node CreateSpinToWinNode() {
            return LoadSceneAndInit(_spinWheel, "sector.scene");
        }

        public void DestroySpinToWinNode(Node node) {
            node.Dispose();
        }

        public Node CreateChallengeNode() {
            return LoadSceneAndInit(_lobby, "challengeComplete.scene");
        }

        public void DestroyChallengeNode(Node node) {
            node.Dispose();
        }

        public Node CreateDailyPrizeNode() {
            return LoadSceneAndInit(_lobby, "dailyPrize.scene");
        }

        public void DestroyDailyPrizeNode(Node node) {
            node.Dispose();
        }

        public Node CreateSkipChallenge() {
            return LoadSceneAndInit(_popups, "skipChallenge.scene");
        }

        public void DestroySkipChallenge(Node node) {
            node.Dispose();
        }

        public Node CreateInAppNode() {
            return LoadSceneAndInit(_popups, "inup.scene");
        }

        public void DestroyInAppNode(Node node) {
            node.Dispose();
        }

        public Node CreatePersonalOfferNode() {
            return LoadSceneAndInit(_popups, "personalOffer.scene");
        }

        public void DestroyPersonalOfferNode(Node node) {
            node.Dispose();
        }


        /// <summary>
        /// Takes the "scrol_png" sprite from the given node, hides it, and gives its renderer to a
        /// new vertical scroll bar as the thumb, stretched to fill.
        /// </summary>
        public ScrollBarNode CreateScrollBarNode(Node node) {
            var thumb = node.FindById<SpriteNode>("scrol_png");
            thumb.Visible = false;
            thumb.NormalSpriteRenderer.StretchMode = StretchMode.Fill;
            // The second constructor argument is passed as null; only the thumb renderer comes
            // from the scene.
            var scrollNode = new ScrollBarNode(_game, null, thumb.NormalSpriteRenderer, Pulse.Scene.Direction.Vertical);
            scrollNode.Style = ScrollBarStyle.Auto;
            return scrollNode;
        }


        public Node CreatePlayerNode() {
            return LoadSceneAndInit(_lobby, "mashineAvatar.scene");
        }

        public Node CreateYouWonPopup() {
            return LoadSceneAndInit(_popups, "spinWheel.scene");
        }

        public Node CreateCarNodeHolder() {
            // The optional third argument replaces the loaded node's Id, here with "carsScene".
            return LoadSceneAndInit(_lobby, "topShields.scene", "carsScene");
        }

        public Node CreateBoostersNodeHolder() {
            return LoadSceneAndInit(_lobby, "boostersall.scene", "boostersall");
        }

        internal Node CreateBoosterNode() {
            return LoadSceneAndInit(_lobby, "booster.scene");
        }

        internal Node CreateShieldNode() {
            return LoadSceneAndInit(_lobby, "shields.scene");
        }

        /// <summary>
        /// The node is returned without Initialize, and no matching Destroy method is offered, so
        /// the caller handles both.
        /// </summary>
        public Node CreateIntroVideoNode() {
            return _introVideo.Load<Node>("video.scene");
        }

        public void DestroyYouWonPopup(Node node) {
            node.Dispose();
        }

        /// <summary>
        /// Loads a fresh node from the given manager, optionally replaces its Id, then initializes
        /// it; every per-call creator above relies on this.
        /// </summary>
        private Node LoadSceneAndInit(IContentManager manager, string sceneName, string id = null) {
           
            Node node = manager.Load<Node>(sceneName);
            // With no id argument the node keeps the Id it was loaded with.
            node.Id = id ?? node.Id;
            node.Initialize();

            return node;
        }
    }
}
