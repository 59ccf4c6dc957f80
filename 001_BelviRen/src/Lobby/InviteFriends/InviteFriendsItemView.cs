/*
 * One row of the invite-friends scroll list. It wraps a prepared root node, finds the name text,
 * checkbox and avatar placeholder in it by breadth-first search, and hands itself to the scroller
 * as its single view. SetData binds a model into those controls. A checkbox click may be vetoed
 * through SelectChbClick, is written back to the model, and is then reported through
 * SelectChbClicked.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Content;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Utils;

namespace BelviRen.Lobby.InviteFriends
{
    class InviteFriendsItemView : Node, IScrollItem<InviteFriendModel>
    {
        private Node _root;
        /// <summary>
        /// Holds just this node, so Views always has exactly one entry.
        /// </summary>
        private readonly Node[] _views = new Node[1];
        protected TextRendererNode _nameText;
        protected CheckBoxNode _selectChb;
        protected Node _userAva;
        private InviteFriendModel _model;
        private AvatarHelper _avatar;

        public event Action SelectChbClicked;

        /// <summary>
        /// Asked before a selection goes through; false turns the checkbox back off.
        /// </summary>
        public event Func<bool> SelectChbClick;

        public InviteFriendsItemView(Node root, Node avatar) : base(root.Game, root.ContentManager)
        {
            _views[0] = this;
            InitializeComponent(root, avatar);
            AddChild(root);
        }

        public void SetData(InviteFriendModel data)
        {
            _model = data;
            _nameText.EditedLine.Text = data.User.FullName;
            // Replaces the raw name with its ReversHebrew form.
            _nameText.EditedLine.Text = _nameText.EditedLine.Text.ReversHebrew();
            _selectChb.Down = data.Selected;
            _avatar.SetTexture(data.Icon);
        }

        public IReadOnlyList<Node> Views
        {
            get { return _views; }
        }

        public Size ItemSize
        {
            // Taken from the wrapped root's bounds rather than this wrapper node.
            get { return _root.BoundingRect.Size; }
        }

        protected void OnSelectChbClicked()
        {
            // Only ticking is vetoable: unticking never asks, and with no SelectChbClick
            // subscriber every tick goes through.
            if (_selectChb.Down && SelectChbClick != null && !SelectChbClick())
            {
                _selectChb.Down = false;
                // Returns before the model or SelectChbClicked are touched, so a vetoed tick
                // changes neither.
                return;
            }
            // _model stays null until SetData, so a click before binding only raises the event.
            if (_model != null)
                _model.Selected = _selectChb.Down;
            if (SelectChbClicked != null)
                SelectChbClicked();
        }

        /// <summary>
        /// The avatar fills the placeholder; a downloaded icon is shown over it.
        /// </summary>
        private void InitializeComponent(Node root, Node avatar)
        {
            _root = root;
            _nameText = _root.BfSearch<TextRendererNode>("name");
            _selectChb = _root.BfSearch<CheckBoxNode>("select");
            _userAva = _root.BfSearch<Node>("avatar");

            _selectChb.Clicked += OnSelectChbClicked;

            _avatar = new AvatarHelper(_userAva, avatar);
        }
    }
}
