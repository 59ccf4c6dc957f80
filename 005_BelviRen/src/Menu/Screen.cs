/*
 * Base for menu screens: a subclass supplies CreateNode and DestroyNode, Create builds the node
 * through the factory and wires its controls, and Destroy unwires them and hands the node back.
 * Update, Draw and input are passed to the node, an optional TopPanel and at most one child popup
 * screen. While a popup is set it gets touch events instead of the node, and it is destroyed and
 * dropped once it raises Close. Create must run before Destroy or SendEvent, which use _node
 * without a null check.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;

namespace BelviRen.Menu {
    public abstract class Screen {
        protected ButtonNode _close;
        protected Node _node;
        protected MenuNodesFactory _menuNodesFactory;
        private Screen _popup;
        protected TopPanel _topPanel;
        protected bool _isBackKeyBlocked;

        /// <summary>
        /// Both events start with an empty handler, so Close() and UpdateProfile() can be raised
        /// with no null check.
        /// </summary>
        public event Action Close = () => { };

        public event Action UpdateProfile = () => { };

        protected Screen() {
        }

        protected virtual string CloseButtonName { get { return "closeBtn"; } }

        protected abstract Node CreateNode(MenuNodesFactory menuNodesFactory);

        protected abstract void DestroyNode(MenuNodesFactory menuNodesFactory, Node node);

        protected virtual void InitializeControls(Node node) {
            // When the scene has no button with this id, no close handler is attached and
            // DeinitializeControls skips removal.
            _close = node.FindById<ButtonNode>(CloseButtonName);
            if (_close != null)
                _close.Clicked += OnCloseClicked;
        }

        protected virtual void DeinitializeControls(Node node) {
            if (_close != null)
                _close.Clicked -= OnCloseClicked;
        }

        protected virtual void FireClose() {
            Close();
        }

        protected virtual void FireUpdate() {
            UpdateProfile();
        }

        protected virtual void OnCloseClicked() {
            SoundsCommon.PlayButtonClick();
            FireClose();
        }

        /// <summary>
        /// The popup must already be created; this only stores it and listens for its Close.
        /// </summary>
        protected void ShowPopup(Screen popup) {
            _popup = popup;
            _popup.Close += PopupOnClose;
        }

        /// <summary>
        /// Unsubscribing before Destroy keeps this handler from staying attached to the dropped
        /// popup.
        /// </summary>
        private void PopupOnClose() {
            _popup.Close -= PopupOnClose;
            _popup.Destroy();
            _popup = null;
        }

        protected void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel) {
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _node = CreateNode(_menuNodesFactory);
            InitializeControls(_node);
        }

        public void Destroy() {
            DeinitializeControls(_node);
            DestroyNode(_menuNodesFactory, _node);
        }

        public virtual void Update(GameTime time) {
            if (_node != null)
                _node.Update(time);
            if (_topPanel != null)
                _topPanel.Update(time);
            if (_popup != null)
                _popup.Update(time);
        }

        /// <summary>
        /// Drawn in order node, popup, top panel, so the top panel appears over the popup.
        /// </summary>
        public virtual void Draw(GameTime time, Batcher batcher) {
            if (_node != null)
                _node.Draw(time, batcher);
            if (_popup != null)
                _popup.Draw(time, batcher);
            if (_topPanel != null)
                _topPanel.Draw(time, batcher);
        }

        /// <summary>
        /// The top panel always gets the event; after that only one of popup or node receives it.
        /// </summary>
        public virtual void SendEvent(AbstractTouchEvent e) {
            if (_topPanel != null)
                _topPanel.SendEvent(e);
            if (_popup != null)
                _popup.SendEvent(e);
            else
                _node.SendEvent(e);
        }

        /// <summary>
        /// The popup gets the key first; otherwise the screen closes unless blocked. Always returns
        /// true, so the key counts as handled even when blocked.
        /// </summary>
        public virtual bool HandleBackKey() {
            if (_popup != null && _popup.HandleBackKey())
                return true;
            if (!_isBackKeyBlocked)
                FireClose();
            return true;
        }
    }
}
