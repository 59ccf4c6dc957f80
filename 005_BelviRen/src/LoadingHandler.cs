using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen {
    /// <summary>
    /// The loading screen: the factory's loading node over the fog, updated and drawn while it is
    /// shown. A screen shown over it pauses it; resuming brings back the node and its message.
    /// </summary>
    class LoadingHandler : ILoadingHandler {
        private readonly MenuNodesFactory _menuNodesFactory;
        private Node _loading;
        private bool _isMessageEnabled;
        private Node _pausedLoading;
        private bool _pausedMessageEnabled;

        public LoadingHandler(MenuNodesFactory menuNodesFactory) {
            _menuNodesFactory = menuNodesFactory;
        }

        public void ShowLoadingScreen() {
            _loading = _menuNodesFactory.GetLoadingNode();
        }

        public void HideLoadingScreen() {
            _loading = null;
        }

        public void PauseLoading() {
            _pausedLoading = _loading;
            _pausedMessageEnabled = _isMessageEnabled;
            _loading = null;
        }

        public void ResumeLoading() {
            _loading = _pausedLoading;
            IsMessageEnabled = _pausedMessageEnabled;
        }

        public void Update(GameTime time) {
            if (_loading != null) {
                _menuNodesFactory.GetFoggingNode().Update(time);
                _loading.Update(time);
            }
        }

        public void Draw(GameTime time, Batcher batcher) {
            if (_loading != null) {
                _menuNodesFactory.GetFoggingNode().Draw(time, batcher);
                _loading.Draw(time, batcher);
            }
        }

        /// <summary>
        /// While the loading node is shown, touches and the back key are swallowed.
        /// </summary>
        public bool IsSpinning {
            get { return _loading != null; }
        }

        /// <summary>
        /// The message node ("massage", as the content spells it) switches between the store
        /// message and the waiting one.
        /// </summary>
        public bool IsMessageEnabled {
            get { return _isMessageEnabled; }
            set {
                _isMessageEnabled = value;
                if (_loading != null) {
                    _loading.FindById<Node>("massage").StateMachine.SendEvent(new ParamEvent<string>(value ? "forstore" : "waiting"));
                }
            }
        }
    }
}
