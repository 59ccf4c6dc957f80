/*
 * Lets the user pick which server the game talks to from a debug list. The constructor splits a
 * name-to-URL dictionary into parallel arrays; because both come from the same dictionary's Keys
 * and Values, the i-th name matches the i-th URL. Show loads a scene from the debug asset package,
 * adds two selector items under its "Mode" node and returns a task. Choosing an item points the
 * network config at its URL, stores the URL under "ServerName" in user settings and completes the
 * task with true. Dispose releases the content manager the package was loaded into.
 */
using System.IO;
using Pulse;
using Pulse.Content;
using Pulse.Platform;
using Pulse.Resource.Package;
using Pulse.Scene;
using BelviRen.Common.Utils;
using System.Threading.Tasks;
using BelviRen.Network;
using System.Collections.Generic;
using System.Linq;

namespace BelviRen.Lobby
{
    internal class StageSelectPopup : Pulse.Scene.BaseNode
    {
        /// <summary>
        /// Show indexes the server arrays up to this count, so the parameter dictionary needs at
        /// least two entries.
        /// </summary>
        private const int ElementsCount = 2;
        private const string StoreKey = "ServerName";

        private readonly string[] _serverNames;
        private readonly string[] _serverUrls;
        
        private readonly Game _game;
        private readonly IPlatform _platform;
        private readonly TaskCompletionSource<bool> _taskSource;
        private readonly ButtonNode[] _stageBtn = new ButtonNode[ElementsCount];
        private readonly TextRendererNode[] _stageText = new TextRendererNode[ElementsCount];
        private readonly Node[] _stage = new Node[ElementsCount];

        private IUserSettings _userSettings;
        private IContentManager _debug;
        private Node _stageSelecor;
        private Node _scene;
        
        internal StageSelectPopup(Game game, IPlatform platform, Dictionary<string, string> serverParameters, IUserSettings userSettings) : base(game)
        {
            _serverNames = serverParameters.Keys.ToArray();
            _serverUrls = serverParameters.Values.ToArray();
            _game = game;
            _platform = platform;
            _userSettings = userSettings;
            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task<bool> Show()
        {
            Stream stream = _game.Platform.FileSystem.AssetStorage.OpenStream("debug.bip");
            BinaryPackage package = new BinaryPackage(stream, true);
            _debug = new HierarchicPackageContentManager("debug", _game, package);
            // The loaded scene is initialized and attached to this node before its "Mode" child is
            // looked up.
            _scene = _debug.Load<Node>("screenNode.sceneStageSelectorItem.scene");
            _scene.Initialize();
            this.AddChild(_scene);
            _stageSelecor = _scene.FindById<Node>("Mode");

            for (int i = 0; i < ElementsCount; i++)
            {
                _stage[i] = _debug.Load<Node>("sceneStageSelectorItem.scene");
            }

            for (int i = 0; i < ElementsCount; i++)
            {
                _stageText[i] = _stage[i].FindById<TextRendererNode>("NameText");
                _stageBtn[i] = _stage[i].FindById<ButtonNode>("selectBtn");
                _stageText[i].EditedLine.Text = _serverNames[i];

                // Each item is moved by its own height times its index, so item 0 stays where it
                // is and item 1 sits one item height away.
                _stage[i].TransformModel.Position = _stage[i].TransformModel.Position
                    + new Vector2D(0, _stage[i].TouchableArea.Size.Height * i);
                _stageSelecor.AddChild(_stage[i]);
            }
            
            _stageBtn[0].Clicked += On1OkClicked;
            _stageBtn[1].Clicked += On2OkClicked;

            return _taskSource.Task;
        }

        private void On1OkClicked()
        {
            NetworkConfig.SetStage(_serverUrls[0]);
            // The chosen URL is stored as well as applied, so the choice is kept in user settings.
            _userSettings.Put(StoreKey, _serverUrls[0]);
            _taskSource.TrySetResult(true);
        }

        private void On2OkClicked()
        {
            NetworkConfig.SetStage(_serverUrls[1]);
            _userSettings.Put(StoreKey, _serverUrls[1]);
            _taskSource.TrySetResult(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The content manager exists only after Show, hence the null check.
            _debug?.Dispose();
            base.Dispose(disposing);
        }
    }
}
