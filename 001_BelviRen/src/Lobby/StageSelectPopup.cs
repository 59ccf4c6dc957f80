/*
 * Debug popup that lets the user pick one of two servers. The constructor splits the server
 * dictionary into parallel name and URL arrays. Show loads scenes from debug.zip, stacks two
 * selector items and wires one button to each entry. Clicking a button sets that URL as the
 * network stage, stores it in user settings and completes the returned task with true. Dispose
 * releases the content manager that Show creates.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Content;
using Pulse.Platform;
using Pulse.Scene;
using Pulse.Storage;
using BelviRen.Network;

namespace BelviRen.Lobby
{
    class StageSelectPopup : BaseNode
    {
        /// <summary>
        /// Both arrays below and the fixed wiring of two handlers depend on this count; the server
        /// dictionary needs at least this many entries, or Show fails with an index error.
        /// </summary>
        const int ElementsCount = 2;
        const string StoreKey = "ServerName";

        readonly ButtonNode[] _stageBtn = new ButtonNode[ElementsCount];
        readonly TextRendererNode[] _stageText = new TextRendererNode[ElementsCount];

        readonly string[] _serverNames;
        readonly string[] _serverUrls;
        readonly Game _game;
        readonly IPlatform _platform;
        readonly TaskCompletionSource<bool> _taskSource;

        IUserSettings _userSettings;
        IContentManager _debug;

        Node _stageSelecor;
        Node _scene;
        readonly Node[] _stage = new Node[ElementsCount];

        internal StageSelectPopup(Game game, IPlatform platform,
            Dictionary<string, string> serverParameters,
            IUserSettings userSettings) : base(game)
        {
            // A Dictionary returns its Keys and Values in matching order, so index i in both
            // arrays refers to the same entry.
            _serverNames = serverParameters.Keys.ToArray();
            _serverUrls = serverParameters.Values.ToArray();
            _game = game;
            _platform = platform;
            _userSettings = userSettings;

            _taskSource = new TaskCompletionSource<bool>();
        }

        public Task<bool> Show()
        {
            var debugStorage = _platform.FileSystem.AssetStorage.CreateZipArchive("debug.zip");

            // The content manager is kept in a field so Dispose can release every scene loaded
            // through it.
            _debug = new HierarchicContentManager("debug", _game, new ZipStorage(debugStorage, ""));

            _scene = _debug.Load<Node>("screenNode.sceneStageSelectorItem.scene");
            _scene.Initialize();
            AddChild(_scene);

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
                // Each item is pushed down by its own height times its index, so with a height of
                // 80 item 0 stays put and item 1 sits 80 below.
                _stage[i].TransformModel.Position += new Vector2D(0, _stage[i].TouchableArea.Size.Height * i);

                _stageSelecor.AddChild(_stage[i]);
            }

            _stageBtn[0].Clicked += On1OkClicked;
            _stageBtn[1].Clicked += On2OkClicked;

            return _taskSource.Task;
        }

        void On1OkClicked()
        {
            NetworkConfig.SetStage (_serverUrls [0]);
            // Saves the URL under StoreKey so the chosen stage can be read back from user settings
            // later.
            _userSettings.Put (StoreKey, _serverUrls [0]);
            _taskSource.TrySetResult(true);
        }

        void On2OkClicked()
        {
            NetworkConfig.SetStage (_serverUrls [1]);
            _userSettings.Put (StoreKey, _serverUrls [1]);
            _taskSource.TrySetResult(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The null-conditional covers disposal before Show has ever run.
            _debug?.Dispose();
            base.Dispose(disposing);
        }
    }
}
