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
        /// The list's single view is this node itself.
        /// </summary>
        private readonly Node[] _views = new Node[1];
        protected TextRendererNode _nameText;
        protected CheckBoxNode _selectChb;
        protected Node _userAva;
        private InviteFriendModel _model;
        private TextureNode _icon;

        public event Action SelectChbClicked;

        public InviteFriendsItemView(Node root) : base(root.Game, root.ContentManager)
        {
            _views[0] = this;
            InitializeComponent(root);
            AddChild(root);
        }

        public void SetData(InviteFriendModel data)
        {
            _model = data;
            _nameText.EditedLine.Text = data.User.FullName;
            // The name is passed through ReversHebrew after being assigned.
            _nameText.EditedLine.Text = _nameText.EditedLine.Text.ReversHebrew();
            _selectChb.Down = data.Selected;
            _icon.TextureRenderer.Texture = data.Icon;
        }

        public IReadOnlyList<Node> Views
        {
            get { return _views; }
        }

        public Size ItemSize
        {
            get { return _root.BoundingRect.Size; }
        }

        /// <summary>
        /// The checkbox state is copied to the model before listeners run, so they see the new
        /// selection.
        /// </summary>
        protected void OnSelectChbClicked()
        {
            if (_model != null)
                _model.Selected = _selectChb.Down;
            if (SelectChbClicked != null)
                SelectChbClicked();
        }

        /// <summary>
        /// The avatar icon is sized once from the placeholder's bounds at build time and drawn
        /// above its siblings with draw order 10.
        /// </summary>
        private void InitializeComponent(Node root)
        {
            _root = root;
            _nameText = _root.BfSearch<TextRendererNode>("name");
            _selectChb = _root.BfSearch<CheckBoxNode>("select");
            _userAva = _root.BfSearch<Node>("avatar");

            _selectChb.Clicked += OnSelectChbClicked;

            _icon = new TextureNode(Game, ContentManager);
            _icon.TextureRenderer.StretchMode = Pulse.Renderers.StretchMode.Manual;
            _icon.DrawOrder = 10;
            _icon.TextureRenderer.Size = _userAva.BoundingRect.Size;
            _userAva.AddChild(_icon);
        }
    }
}
