/*
 * Shows a popup that lists friends to whom lives can be sent as gifts, with a checkbox per friend,
 * a select-all checkbox, a text search with a blinking cursor, and avatar downloads.
 * InitializeControls finds the child nodes, wires their events, resizes the layout, creates the
 * cached table view and builds a prefix tree over the friend models. Each time the visible list
 * changes, SetFriendsList creates a new scroll model and restarts the icon downloads. Sending
 * calls the gift service once for each selected visible user id. Quitting first cancels gifts for
 * every known friend and then raises QuitButtonNodeClicked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Renderers;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.CachedTable;
using BelviRen.Common.MVC;
using BelviRen.Common.Portable.Play.Hud.GasStation;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Lobby.InviteFriends
{
    public class SendLifesPopup : Screen
    {
        /// <summary>
        /// Both events start with empty handlers, so they can be raised without a null check even
        /// when nobody has subscribed.
        /// </summary>
        public event Action QuitButtonNodeClicked = () => { };
        public event Action SendLifeButtonNodeClicked = () => { };
        /// <summary>
        /// Holds the full friend list, while _model holds only the rows on screen. RemoveFriends
        /// shrinks it, and ApplyFilter can add search results to it.
        /// </summary>
        private List<InviteFriendModel> _models;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        /// <summary>
        /// Maps the lowercase full name, and each suffix that starts at a later word, to its model;
        /// GetFilteredFriends runs its lookups here.
        /// </summary>
        private PrefixTree<InviteFriendModel> _tree;
        private CachedTableViewNode _tableView;
        /// <summary>
        /// Is null until InitializeControls runs, and SetFriendsList replaces it on every call, so
        /// SelectedItems and ItemsCount only see the rows currently displayed.
        /// </summary>
        private InviteFriendsScrollModel _model;

        /// <summary>
        /// InitializeControls overwrites this with the search field's initial text, so watermark
        /// checks compare against whatever the layout shows.
        /// </summary>
        private string SerachWatermark = "SEARCH FRIENDS";
        /// <summary>
        /// Only its length is used: OnSerachTextChanging compares it with the current text to
        /// decide whether to refilter.
        /// </summary>
        private string _old = string.Empty;

        private ButtonNode _quitButtonNode;
        private ButtonNode _inviteButtonNode;
        private CheckBoxNode _selectAllBtn;
        private TtfTextEditNode _searchTxt;
        private readonly bool _defaultCheckboxesValue;
        /// <summary>
        /// Time in milliseconds between cursor visibility toggles in Update.
        /// </summary>
        const int _period = 300;
        int _time;
        SpriteNode _cursor;
        /// <summary>
        /// The field's X position as it was laid out; OnFormatedTextChanged shifts the field left
        /// from this base when text overflows.
        /// </summary>
        private float _searchTxtStartXpoz;
        private readonly IGiftService _giftService;

        public SendLifesPopup(IGiftService giftService, 
            IEnumerable<BelviRenUser> items, 
            IUserAvatarProvider userAvatarProvider, 
            IDownloadTaskCreator downloadTaskCreator,
            ScrollIconDownloader downloader,
            bool defaultCheckboxesValue = true, 
            int maxInvitationsNumber = 10)
        {
            _giftService = giftService;
            _models = items.Select(info => new InviteFriendModel(info, _defaultCheckboxesValue)).ToList();
            _userAvatarProvider = userAvatarProvider;
            _downloadTaskCreator = downloadTaskCreator;
            _downloader = downloader;
            _defaultCheckboxesValue = defaultCheckboxesValue;
        }

        /// <summary>
        /// Uses SelectedItems, so a checked friend that the current search hides gets no gift.
        /// </summary>
        void OnSendLife()
        {
            foreach (var item in SelectedItems)
            {
                _giftService.SendGift(item);
            }
        }

        public List<string> SelectedItems
        {
            get
            {
                // Must not be read before InitializeControls, because _model is null until then
                // and dereferencing it throws.
                return _model.Models.Where(m => m.Selected).Select(m => m.User.Id).ToList();
            }
        }

        public int ItemsCount
        {
            get { return _model.Models.Count; }
        }

        protected override Pulse.Scene.Node CreateNode(MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateInviteFriendsNode();
        }

        protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Pulse.Scene.Node node)
        {
            menuNodesFactory.DestroyInviteFriendsNode(node);
        }

        /// <summary>
        /// Gifts are cancelled for every model in _models, selected or not. The click sound, the
        /// download stop and the event only happen after that await completes.
        /// </summary>
        private async void OnQuitButtonNodeClicked()
        {
            var friendIds = _models.Select(x => x.Id).ToList();
            await _giftService.CancelGifts(friendIds);
            SoundsCommon.PlayButtonClick();
            StopDownloadsIfNeeded();
            QuitButtonNodeClicked();
        }

        void OnSendLifeButtonNodeClicked()
        {
            SoundsCommon.PlayButtonClick();
            OnSendLife();
            SendLifeButtonNodeClicked();
        }

        /// <summary>
        /// Switches to the game context before touching the model. It then applies the checkbox's
        /// Down state, or false when there is no checkbox, to every displayed model.
        /// </summary>
        private async void OnSelectAllButtonClicked()
        {
            SoundsCommon.PlayButtonClick();
            if (_model != null)
            {

                await SwitchContext.To(_node.Game);
                _model.SelectAll(ApplySelectButtonActionSafe(button => button.Down, false));
                UpdateSelectAllState();
            }
        }

        /// <summary>
        /// First clears Down, then enables or disables the invite button, then sets Down to whether
        /// all displayed models are selected. Only a full selection leaves the checkbox checked.
        /// </summary>
        protected void UpdateSelectAllState() 
        {
            if (_model != null)
            {
                ApplySelectButtonActionSafe(button => button.Down = false, false);

                if (_model.AreAnyModelsSelected()) 
                {
                    EnableInviteButton();
                }
                else
                {
                    DisableInviteButton();
                }
                ApplySelectButtonActionSafe(button =>
                {
                    var areAllModelsSelected = _model.AreAllModelsSelected();
                    button.Down = areAllModelsSelected;
                    return areAllModelsSelected;
                }, false);
            }
        }

        public void EnableInviteButton() {
            _inviteButtonNode.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("up3"));
        }

        public void DisableInviteButton() {
            _inviteButtonNode.StateMachine.SendEvent(new Pulse.Events.ParamEvent<string>("dis"));
        }

        /// <summary>
        /// Order matters here. _tableView must exist before SetFriendsList assigns its DataModel,
        /// and _model exists only after SetFriendsList, which SelectAll and UpdateSelectAllState
        /// both need.
        /// </summary>
        protected override void InitializeControls(Pulse.Scene.Node node)
        {
            base.InitializeControls(node);

            _quitButtonNode = node.FindById<ButtonNode>("closeBtn");
            _inviteButtonNode = node.FindById<ButtonNode>("inviteBtn");
            _selectAllBtn = node.FindById<CheckBoxNode>("selectAll");
            _searchTxt = node.FindById<TtfTextEditNode>("invite");

            var stateHead = node.FindById<Pulse.Scene.Node>("stateHead");
            stateHead.StateMachine.SendEvent(new ParamEvent<string>("gift"));


            _searchTxt.TextLineRenderer.StretchMode = StretchMode.None;
            // Stores the layout's placeholder text as the watermark, so IsTextFilterExists and
            // Update can recognise it.
            SerachWatermark = _searchTxt.EditedLine.Text;
            _cursor = node.FindById<SpriteNode>("cursor");
            // Moves the cursor into the search field so that positions set in
            // OnFormatedTextChanged are relative to the text.
            _cursor.Parent.RemoveChild(_cursor, ComponentRemoveMode.Remove);
            _searchTxt.AddChild(_cursor);
            _quitButtonNode.Clicked += OnQuitButtonNodeClicked;
            _inviteButtonNode.Clicked += OnSendLifeButtonNodeClicked;
            ApplySelectButtonActionSafe(button => button.Clicked += OnSelectAllButtonClicked);
            _searchTxt.EditedLine.TextChanged += OnSerachTextChanging;
            _searchTxt.EditedLine.FormatedTextChanged += OnFormatedTextChanged;
            _searchTxt.TouchEvent += SearchTxtOnTouch;
            _searchTxtStartXpoz = _searchTxt.TransformModel.Position.X;

            var resize = node.FindById<NinePatchNode>("resize");
            var oldSize = resize.SpriteRenderer.Size;
            // Compares the nine-patch size before and after ViewUtils.Resize. For example, if its
            // height goes from 600 to 700, bottomPat moves down by 100 and centerTile grows 100
            // taller and takes the screen width.
            var screenSize = ViewUtils.Resize(node);
            var newSize = resize.SpriteRenderer.Size;

            var bottomPat = node.FindById<Pulse.Scene.Node>("bottomPat");
            var centerTile = node.FindById<TileNode>("centerTile");

            // centerTile is only used inside this guard, so the layout must contain it whenever
            // bottomPat exists.
            if (bottomPat != null)
            {
                var patchOffset = new Size(newSize.Width - oldSize.Width, newSize.Height - oldSize.Height);
                bottomPat.TransformModel.Position = new Vector2D(bottomPat.TransformModel.Position.X,
                   bottomPat.TransformModel.Position.Y + patchOffset.Height);

                centerTile.SpriteRenderer.Size = new Size(screenSize.Width,
                    centerTile.SpriteRenderer.Size.Height + patchOffset.Height);
            }

            _tableView = new CachedTableViewNode(node.Game, 7)
            {
                BoundingRect = new Rectangle(0, 0, screenSize.Width, screenSize.Height)
            };

            var itemViewCreator = new StaticItemViewCreator<InviteFriendsItemView>(CreateInviteFriendsItemView);
            var scrollBinding = new InviteFriendsScrollBinding(itemViewCreator);
            _tableView.Binding = scrollBinding;
            var table = node.FindById<Pulse.Scene.Node>("playerHolder");

            table.AddChild(_tableView);

            SetFriendsList(_models);
            _tree = BuildTree(_models);
            // Applies the constructor's defaultCheckboxesValue to every row; UpdateSelectAllState
            // then syncs the checkbox and the invite button.
            _model.SelectAll(_defaultCheckboxesValue);
            UpdateSelectAllState();
        }

        /// <summary>
        /// Both overloads do nothing when the layout has no select-all checkbox; the generic one
        /// then returns defaultResult.
        /// </summary>
        void ApplySelectButtonActionSafe(Action<CheckBoxNode> action)
        {
            if (_selectAllBtn != null)
            {
                action(_selectAllBtn);
            }
        }

        T ApplySelectButtonActionSafe<T>(Func<CheckBoxNode,T> action, T defaultResult = default(T))
        {
            return _selectAllBtn != null ? action(_selectAllBtn) : defaultResult;
        }

        public void SetFriendsList(List<InviteFriendModel> friends)
        {
            // Sorts by full name. The models are the same objects, so their Selected flags carry
            // over to the new scroll model.
            friends = friends.OrderBy(x => x.User.FullName).ToList();
            _model = new InviteFriendsScrollModel(friends);
            _tableView.DataModel = _model;
            StartIconDownloads(friends, _model);
        }

        InviteFriendsItemView CreateInviteFriendsItemView()
        {
            var itemViewNode = _menuNodesFactory.CreateInviteFriendsItemView();
            var avatarNode = _menuNodesFactory.CreateFriendAvatarNode();
            var itemView = new InviteFriendsItemView(itemViewNode, avatarNode);
            itemView.SelectChbClicked += UpdateSelectAllState;
            // The node owns each item view. When the view is disposed, the dispose action unhooks
            // the checkbox handler so it no longer calls UpdateSelectAllState.
            _node.AddOwnerhip(itemView);
            itemView.AddOwnerhip(new DisposeAction(() =>
            {
                itemView.SelectChbClicked -= UpdateSelectAllState;
            }));
            return itemView;
        }

        public void RemoveFriends(List<string> friendIds)
        {
            // Friend ids must be unique, because ToDictionary throws on a duplicate key. Ids that
            // are not present are ignored, since Remove just returns false for them.
            var modelDic = _models.ToDictionary(key => key.Id, el => el);
            foreach (var friendId in friendIds)
            {
                modelDic.Remove(friendId);
            }
            _models = modelDic.Values.ToList();
            _tree = BuildTree(_models);
            // Deselects the displayed rows before ApplyFilter rebuilds the scroll model from the
            // reduced list.
            _model.SelectAll(false);
            UpdateSelectAllState();
            ApplyFilter();
        }

        private void StartIconDownloads(List<InviteFriendModel> friends, IUpdatableScrollModel scrollModel)
        {
            _downloader.StartIconDownloads(friends, scrollModel, CreateDownloadTask);
        }

        public new void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            base.Create(menuNodesFactory, topPanel);
        }

        protected void StopDownloadsIfNeeded()
        {
            _downloader.StopDownloadsIfNeeded();
        }

        DownloadTask CreateDownloadTask(IconModelBase model)
        {
            // The cast works because SetFriendsList only hands InviteFriendModel instances to the
            // downloader.
            var avatar = (InviteFriendModel)model;
            return _downloadTaskCreator.GetAvatarByUrlTask(avatar.Id, avatar.User.AvatarUrl, AvatarType.FriendAvatar);
        }

        /// <summary>
        /// Indexes every suffix that starts at a later word, but skips a suffix whose first word
        /// has already appeared in the name. Example: "jo ann jo" is inserted as "jo ann jo" and
        /// "ann jo"; the final "jo" suffix is skipped. Split and IndexOf both count every space, so
        /// names[nameIndex] always matches the word after spaceIndex.
        /// </summary>
        static PrefixTree<InviteFriendModel> BuildTree(IEnumerable<InviteFriendModel> data)
        {
            var tree = new PrefixTree<InviteFriendModel>();
            foreach (var d in data)
            {
                var name = d.User.FullName.ToLowerInvariant();
                var names = name.Split(' ');
                var hash = new HashSet<string>();
                int nameIndex = 0;
                tree.Insert(name, d);
                hash.Add(names[nameIndex]);
                int spaceIndex = -1;
                while ((spaceIndex = name.IndexOf(' ', spaceIndex + 1)) > -1)
                {
                    nameIndex++;
                    var subname = name.Substring(spaceIndex + 1);
                    if (hash.Add(names[nameIndex]))
                    {
                        tree.Insert(subname, d);
                    }
                }
            }
            return tree;
        }

        /// <summary>
        /// The search text is lowercased and passed through ReversHebrew before the lookup. A null
        /// result from Find becomes an empty list.
        /// </summary>
        List<InviteFriendModel> GetFilteredFriends()
        {
            return
                (_tree.Find(_searchTxt.EditedLine.Text.ToLowerInvariant().ReversHebrew()) ??
                 Enumerable.Empty<InviteFriendModel>()).ToList();
        }

        /// <summary>
        /// Touching the field while it shows the watermark or is empty clears it, so typing starts
        /// from an empty line.
        /// </summary>
        void SearchTxtOnTouch(Pulse.Scene.Node node, AbstractTouchEvent abstractTouchEvent)
        {
            if (!IsTextFilterExists)
            {
                _searchTxt.EditedLine.Text = string.Empty;
            }
        }

        /// <summary>
        /// Refilters only when the text length has changed since the last recorded value. The new
        /// text is written back after ReversHebrew.
        /// </summary>
        void OnSerachTextChanging(string newText)
        {
            if (_old.Length != _searchTxt.EditedLine.Text.Length)
            {
                _old = _searchTxt.EditedLine.Text;
                _searchTxt.EditedLine.Text = newText.ReversHebrew();
                ApplyFilter();
            }
        }

        bool IsTextFilterExists
        {
            // False when the text is empty or still equals the watermark; in that case ApplyFilter
            // shows every model.
            get { return !(string.IsNullOrEmpty(_searchTxt.EditedLine.Text) || _searchTxt.EditedLine.Text == SerachWatermark); }
        }

        void ApplyFilter()
        {
            if (!IsTextFilterExists)
            {
                SetFriendsList(_models);
            }
            else
            {
                var resultList = GetFilteredFriends();
                // The comparer merges search results into _models without duplicates, so the full
                // list keeps every model that was found.
                _models = _models.Union(resultList, new InviteFriendsComparer()).ToList();
                SetFriendsList(resultList);
            }
            UpdateSelectAllState();
        }

        /// <summary>
        /// Places the cursor at the end of the text in unscaled units. For example, a text width of
        /// 120 with an inverse X scale of 2 puts the cursor at x 60. Y stays fixed at 16.
        /// </summary>
        void OnFormatedTextChanged(string text)
        {
            var propertyMap = _searchTxt.GetPropertyMap();

            var stretchMode = _searchTxt.GetPropertyMap()
                .GetPropertyHolder("StretchMode")
                .GetObject(_searchTxt);
            var bounds = (Size)_searchTxt.GetPropertyMap()
                .GetPropertyHolder("Size").GetObject(_searchTxt);
            var stretchDirection = _searchTxt.GetPropertyMap()
                .GetPropertyHolder("StretchDirection").GetObject(_searchTxt);

            var inverseScale = Stretch.CalculateInverseScale((StretchMode)stretchMode, (StretchDirection)stretchDirection,
                    bounds, _searchTxt.TextLineRenderer.TextBounds);

            var x = (float)_searchTxt.TextLineRenderer.TextBounds.Width / inverseScale.X;
            var y = 16f;
            _cursor.TransformModel.Position = new Vector2D(new Point((int)(x), (int)y));
            _cursor.TransformModel.Scale = new Vector2D(1f / inverseScale.X, 0.5f / inverseScale.Y);
            _cursor.Visible = true;
            // When the cursor would pass the field width, the field is shifted left of its start X
            // by the overflow. For example, x 250 in a field 200 wide moves it 50 left.
            if (x > bounds.Width)
            {
                var remainder = (int)x - bounds.Width;
                var newXpoz = (int)_searchTxtStartXpoz - remainder;
                _searchTxt.TransformModel.Position = new Vector2D(new Point(newXpoz, (int)_searchTxt.TransformModel.Position.Y));
                bounds = new Size(bounds.Width + remainder, bounds.Height);
            }
        }

        /// <summary>
        /// Toggles cursor visibility each time at least 300 ms have accumulated. With 100 ms
        /// frames, it flips on every third frame. While the watermark is showing, the cursor stays
        /// hidden.
        /// </summary>
        public override void Update(GameTime time)
        {
            if (_searchTxt.EditedLine.Text != SerachWatermark)
            {
                _time += time.ElapsedTime.Milliseconds;



                if (_time >= _period)
                {
                    _time = 0;
                    if (_cursor.Visible)
                    {
                        _cursor.Visible = false;
                    }
                    else
                    {
                        _cursor.Visible = true;
                    }
                }
            }
            else
            {
                _cursor.Visible = false;
            }
            base.Update(time);
        }
    }
}
