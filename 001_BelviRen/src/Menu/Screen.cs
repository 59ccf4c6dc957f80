/*
 * Base for menu screens. Create builds the node through the subclass's CreateNode and hooks the
 * controls, and Destroy unhooks them and hands the node to DestroyNode. A screen may hold one
 * popup, which draws over it, takes touch input in place of the node and gets the back key first.
 * The popup is destroyed once it raises Close. An optional top panel is updated, drawn last and
 * always receives touches.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby;

namespace BelviRen.Menu
{
    public abstract class Screen
    {
        protected ButtonNode _close;
        protected Node _node;
        protected MenuNodesFactory _menuNodesFactory;
        Screen _popup;
        protected TopPanel _topPanel;
        /// <summary>
        /// When true, the back key is still reported as handled but does not close the screen.
        /// </summary>
        protected bool _isBackKeyBlocked;

        public event Action Close = () => { };
        public event Action UpdateProfile = () => { };

        protected virtual string CloseButtonName
        {
            get { return "closeBtn"; }
        }

        protected abstract Node CreateNode(MenuNodesFactory menuNodesFactory);

        protected virtual void InitializeControls(Node node)
        {
            // The close button is optional; when no node has the id, no close handler is attached.
            _close = node.FindById<ButtonNode>(CloseButtonName);
            if (_close != null)
            {
                _close.Clicked += OnCloseClicked;
            }
        }

        protected virtual void DeinitializeControls(Node node)
        {
            if (_close != null)
            {
                _close.Clicked -= OnCloseClicked;
            }
        }

        protected abstract void DestroyNode(MenuNodesFactory menuNodesFactory, Node node);

        protected virtual void FireClose()
        {
            Close();
        }

        protected virtual void FireUpdate()
        {
            UpdateProfile();
        }

        protected virtual void OnCloseClicked()
        {
            SoundsCommon.PlayButtonClick();
            FireClose();
        }

        /// <summary>
        /// The popup must already be created; this only stores it and listens for its Close.
        /// </summary>
        protected void ShowPopup(Screen popup)
        {
            _popup = popup;
            _popup.Close += PopupOnClose;
        }

        void PopupOnClose()
        {
            _popup.Close -= PopupOnClose;
            // The popup is destroyed here, so code that passes a popup to ShowPopup does not
            // destroy it itself.
            _popup.Destroy();
            _popup = null;
        }

        protected void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            _menuNodesFactory = menuNodesFactory;
            _topPanel = topPanel;
            _node = CreateNode(_menuNodesFactory);
            InitializeControls(_node);
        }

        public void Destroy()
        {
            DeinitializeControls(_node);
            DestroyNode(_menuNodesFactory, _node);
        }

        public virtual void Update(GameTime time)
        {
            _node.Update(time);
            if (_topPanel != null)
                _topPanel.Update(time);
            if (_popup != null)
                _popup.Update(time);
        }

        /// <summary>
        /// The popup is drawn above the node, and the top panel above both.
        /// </summary>
        public virtual void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
            if (_popup != null)
            {
                _popup.Draw(time, batcher);
            }
            if (_topPanel != null)
            {
                _topPanel.Draw(time, batcher);
            }
        }

        public virtual void SendEvent(AbstractTouchEvent e)
        {
            if (_topPanel != null)
            {
                _topPanel.SendEvent(e);
            }
            if (_popup != null)
            {
                _popup.SendEvent(e);
            }
            else
            {
                _node.SendEvent(e);
            }
        }

        /// <summary>
        /// Always returns true. With a popup open, the popup takes the key and this screen stays
        /// open; otherwise the screen closes unless _isBackKeyBlocked is set.
        /// </summary>
        public bool HandleBackKey()
        {
            var result = false;
            if (_popup != null)
            {
                result = _popup.HandleBackKey();
            }
            if (result)
            {
                return true;
            }
            if (!_isBackKeyBlocked)
            {
                FireClose();
            }
            return true;
        }
    }
}
