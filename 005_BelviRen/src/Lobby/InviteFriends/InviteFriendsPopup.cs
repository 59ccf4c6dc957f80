/*
 * Shows a popup that lists friends to invite, with a checkbox per friend, an optional select-all
 * checkbox, a search field and invite and close buttons. InitializeControls wires the controls and
 * sizes the layout, then builds the scroll model and a prefix-tree search index from the friend
 * list. Each text change filters through the tree and rebuilds the shown model with
 * SetFriendsList. Selection is stored on the shared InviteFriendModel objects, so it survives
 * filtering, while the select-all box and invite button follow only the shown rows. Update blinks
 * a custom cursor that OnFormatedTextChanged places after the typed text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.MVC;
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
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Lobby.InviteFriends
{
    public class InviteFriendsPopup : Screen
    {
        /// <summary>
        /// Source list for the unfiltered view; RemoveFriends shrinks it and ApplyFilter can append
        /// search results to it.
        /// </summary>
        private List<InviteFriendModel> _models;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        /// <summary>
        /// Search index over lowercased full names and name suffixes; it must be rebuilt whenever
        /// _models changes.
        /// </summary>
        private PrefixTree<InviteFriendModel> _tree;

        private CachedTableViewNode _tableView;
        /// <summary>
        /// The model currently shown; SetFriendsList replaces it on every call, so never keep a
        /// reference to an older one.
        /// </summary>
        private InviteFriendsScrollModel _model;
      
        private ButtonNode _quitButtonNode;
        private ButtonNode _inviteButtonNode;
        private CheckBoxNode _selectAllBtn;
        private TtfTextEditNode _searchTxt;
        private string SerachWatermark="SEARCH FRIENDS";
        private readonly bool _defaultCheckboxesValue;
        private readonly int _maxInvitationsNumber;

        /// <summary>
        /// Text recorded on the previous handled change, compared by length only in
        /// OnSerachTextChanging.
        /// </summary>
        private string _old=string.Empty;

        public event Action QuitButtonNodeClicked = () => { };

        public event Action InviteButtonNodeClicked = () => { };

        /// <summary>
        /// Занимает диапазон в 0.3 секунд
        /// </summary>
        private const int _period = 300; 
        /// <summary>
        /// Milliseconds gathered since the last cursor blink toggle.
        /// </summary>
        private int _time;
        private SpriteNode _cursor;
        /// <summary>
        /// Starting X of the search field, the base for shifting it left when text overflows.
        /// </summary>
        private float _searchTxtStartXpoz;

        public event Action TooManyInvites = () => { };

        public InviteFriendsPopup(IEnumerable<BelviRenUser> items,
                                  IUserAvatarProvider userAvatarProvider, 
                                  IDownloadTaskCreator downloadTaskCreator, 
                                  ScrollIconDownloader downloader,
                                  bool defaultCheckboxesValue = true, 
                                  int maxInvitationsNumber = 10)
        {
            _models = items.Select(info => new InviteFriendModel(info, _defaultCheckboxesValue)).ToList();
            _userAvatarProvider = userAvatarProvider;
            _downloadTaskCreator = downloadTaskCreator;
            _downloader = downloader;
            _defaultCheckboxesValue = defaultCheckboxesValue;
            _maxInvitationsNumber = maxInvitationsNumber;
        }

        /// <summary>
        /// Reads only the shown model, so while a search is active it returns the Ids of the
        /// visible selected friends only.
        /// </summary>
        public List<string> SelectedItems
        {
			get
            {
                return
                    _model.Models.Where(m => m.Selected)
                          .Select(m => m.User.Id)
                          .ToList();
            }
        }

        protected override Node CreateNode(BelviRen.Menu.MenuNodesFactory menuNodesFactory)
        {
            return menuNodesFactory.CreateInviteFriendsNode();
        }

        protected override void DestroyNode(BelviRen.Menu.MenuNodesFactory menuNodesFactory, Node node)
        {
            menuNodesFactory.DestroyInviteFriendsNode(node);
        }

        private void OnQuitButtonNodeClicked()
        {
            SoundsCommon.PlayButtonClick();
            StopDownloadsIfNeeded();
            QuitButtonNodeClicked();
        }

        private void OnInviteButtonNodeClicked()
        {
            SoundsCommon.PlayButtonClick();
            InviteButtonNodeClicked();
        }

        /// <summary>
        /// Switches to the game context before touching the model, then copies the box's Down state
        /// into every row; with no select-all box it deselects all.
        /// </summary>
        private async void OnSelectAllButtonClicked()
        {
            SoundsCommon.PlayButtonClick();
            if (_model != null)
            {
                await SwitchContext.To(_node.Game);
				_model.SelectAll(ApplySelectButtonActionSafe(button=>button.Down, false));
                UpdateSelectAllState();
            }
        }

        /// <summary>
        /// Down is first forced to false, then set to whether every row is selected. With an empty
        /// list AreAllModelsSelected is false, so the box ends unchecked and the invite button
        /// disabled.
        /// </summary>
        protected void UpdateSelectAllState()
        {
            if (_model != null)
            {
                ApplySelectButtonActionSafe<bool>(button => button.Down = false);
                if (_model.AreAnyModelsSelected())
                    EnableInviteButton();
                else
                    DisableInviteButton();

                ApplySelectButtonActionSafe(button => { var selectReuslt = _model.AreAllModelsSelected(); button.Down = selectReuslt; return selectReuslt; });
            }
        }

        public void EnableInviteButton()
		{
			_inviteButtonNode.StateMachine.SendEvent(new ParamEvent<string>("up"));
		}

        public void DisableInviteButton()
		{
			_inviteButtonNode.StateMachine.SendEvent(new ParamEvent<string>("dis"));
		}

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);

            _quitButtonNode = node.FindById<ButtonNode>("closeBtn");
            _inviteButtonNode = node.FindById<ButtonNode>("inviteBtn");
            _selectAllBtn = node.FindById<CheckBoxNode>("selectAll");
            _searchTxt = node.FindById<TtfTextEditNode>("invite");

            _searchTxt.TextLineRenderer.StretchMode = StretchMode.None;
            // The field's initial text becomes the watermark, replacing the default string.
            SerachWatermark = _searchTxt.EditedLine.Text;

            _cursor = node.FindById<SpriteNode>("cursor");
            // The cursor sprite is moved under the search field, so its position is measured from
            // the start of the text.
            _cursor.Parent.RemoveChild(_cursor,ComponentRemoveMode.Remove);
           _searchTxt.AddChild(_cursor);

            _quitButtonNode.Clicked += OnQuitButtonNodeClicked;
            _inviteButtonNode.Clicked += OnInviteButtonNodeClicked;
            ApplySelectButtonActionSafe(button => button.Clicked += OnSelectAllButtonClicked);

            _searchTxt.EditedLine.TextChanged += OnSerachTextChanging;
            
            _searchTxt.EditedLine.FormatedTextChanged += OnFormatedTextChanged;
            _searchTxt.TouchEvent += SearchTxtOnTouch;
            _searchTxtStartXpoz = _searchTxt.TransformModel.Position.X;
            
            // Nine-patch size is taken before and after ViewUtils.Resize, and the difference is
            // how much the layout grew.
            var staticViewport = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;
            var dynamicViewport = ViewUtils.Resize(node);
            
            // визуально запатчу
            {
	            var staticViewportPatched = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;   
	            var featureBlock = node.FindById<Node>("bottomPat");
	            var centerTile = node.FindById<TileNode>("centerTile");
				
	            if (featureBlock != null) {
					// Example: the nine-patch grows from 400 to 460 high, so bottomPat moves down
					// 60 and centerTile grows 60 taller. centerTile is only touched when bottomPat
					// exists.
					var patched = new Size( staticViewportPatched.Width - staticViewport.Width,  staticViewportPatched.Height - staticViewport.Height);
					featureBlock.TransformModel.Position = new Vector2D(featureBlock.TransformModel.Position.X, featureBlock.TransformModel.Position.Y + patched.Height);
					centerTile.SpriteRenderer.Size = new Size(dynamicViewport.Width,centerTile.SpriteRenderer.Size.Height + patched.Height);
	            }
            }
            
            _tableView = new CachedTableViewNode(_node.Game, 7)
                         {
                            BoundingRect = new Rectangle(0, 0, dynamicViewport.Width, dynamicViewport.Height)
                         };
            
            var creator = new StaticItemViewCreator<InviteFriendsItemView>(CreateInviteFriendsItemView);
            var binding = new InviteFriendsScrollBinding(creator);
			_tableView.Binding = binding;
            var friendsHolderNode = node.FindById<Node>("playerHolder");
            friendsHolderNode.AddChild(_tableView);
            // The table view must be bound before SetFriendsList, which assigns its DataModel.
            SetFriendsList(_models);
            _tree = BuildTree(_models);
            // Preselection needs both the default flag and either a select-all box or a list
            // within the limit. Example: 12 friends, limit 10, no select-all box, so nothing
            // starts selected.
            _model.SelectAll(_defaultCheckboxesValue && (_selectAllBtn != null || _model.Models.Count() <= _maxInvitationsNumber));
            UpdateSelectAllState();
        }
        
        private void ApplySelectButtonActionSafe(Action<CheckBoxNode> action)
        {
            if(_selectAllBtn != null) action(_selectAllBtn);
        }

        private T ApplySelectButtonActionSafe<T>(Func<CheckBoxNode, T> action, T defaultResult = default(T))
        {
            return (_selectAllBtn != null) ? action(_selectAllBtn) : defaultResult;
        }

        /// <summary>
        /// Sorts by full name and wraps the result in a new scroll model, then starts avatar
        /// downloads for those rows.
        /// </summary>
        public void SetFriendsList(List<InviteFriendModel> friends)
        {
			friends = friends.OrderBy(x=>x.User.FullName).ToList();
			_model = new InviteFriendsScrollModel(friends);
            _tableView.DataModel = _model;
            StartIconDownloads(friends, _model);
        }

        /// <summary>
        /// Builds one row view. Its checkbox events are unsubscribed when the row is disposed, and
        /// the popup's node takes ownership of the row.
        /// </summary>
        private InviteFriendsItemView CreateInviteFriendsItemView()
        {
            var node = _menuNodesFactory.CreateInviteFriendsItemView();
			var icon = _menuNodesFactory.CreateFriendAvatarNode();
            var item = new InviteFriendsItemView(node, icon);
            item.SelectChbClick += HandleTooManyInvites;
            item.SelectChbClicked += UpdateSelectAllState;
            _node.AddOwnerhip(item);
            item.AddOwnerhip(new DisposeAction(() =>
            {
                item.SelectChbClicked -= UpdateSelectAllState;
                item.SelectChbClick -= HandleTooManyInvites;
            }));
            return item;
        }

        /// <summary>
        /// Runs before a row checkbox changes. With a select-all box the limit is not applied;
        /// otherwise, once the selected count is already at or above the limit, it raises
        /// TooManyInvites and returns false.
        /// </summary>
        private bool HandleTooManyInvites()
        {
            if (_selectAllBtn != null)
            {
                return true;
            }
            if (_model.SelectedModelsCount >= _maxInvitationsNumber)
            {
                TooManyInvites();
                return false;
            }
            return true;
        }

        /// <summary>
        /// ToDictionary throws if two friends share an Id. After removal the index is rebuilt, the
        /// shown rows are deselected, and the filter is reapplied, which builds a new model.
        /// </summary>
        public void RemoveFriends(List<string> friendIds)
        {
            var modelsDic = _models.ToDictionary(key => key.Id, el => el);
            foreach (var id in friendIds)
                modelsDic.Remove(id);

            _models = modelsDic.Values.ToList();

            _tree = BuildTree(_models);

            _model.SelectAll(false);
            UpdateSelectAllState();
            ApplyFilter();
        }

        private void StartIconDownloads(List<InviteFriendModel> friends, IUpdatableScrollModel scrollModel)
        {
            _downloader
                .StartIconDownloads(friends, scrollModel, CreateDownloadTask);
        }
        public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
        {
            base.Create(menuNodesFactory, topPanel);
        }
        protected void StopDownloadsIfNeeded()
        {
            _downloader.StopDownloadsIfNeeded();
        }

        private DownloadTask CreateDownloadTask(IconModelBase model)
        {
            var inviteModel = (InviteFriendModel)model;
            return _downloadTaskCreator.GetAvatarByUrlTask(inviteModel.Id, inviteModel.User.AvatarUrl, AvatarType.FriendAvatar);
        }

        /// <summary>
        /// Indexes the full name and each suffix that starts after a space, skipping a suffix whose
        /// first word appeared earlier. Example: "anna maria anna" inserts "anna maria anna" and
        /// "maria anna", but not "anna". Split keeps empty entries, so word indexes stay in step
        /// with the spaces.
        /// </summary>
        private static PrefixTree<InviteFriendModel> BuildTree(IEnumerable<InviteFriendModel> data)
        {
            var tree = new PrefixTree<InviteFriendModel>();
            foreach (var friend in data)
            {
                var fullName = friend.User.FullName.ToLowerInvariant();
                var words = fullName.Split(' ');
   
                var unique = new HashSet<string>();
                var wordCounter = 0;
                tree.Insert(fullName, friend);      // добавляю полное имя
                unique.Add(words[wordCounter]);
                var offset = -1;
                while ((offset = fullName.IndexOf(' ', offset + 1)) > -1)
                {
                    wordCounter++;
                    var part = fullName.Substring(offset + 1);
                    if (unique.Add(words[wordCounter]))
                    {
                       tree.Insert(part, friend);  
                    }
                }
            }
            return tree;
        }

        private List<InviteFriendModel> GetFilteredFriends()
        {
            // The query is lowercased and passed through ReversHebrew to match the indexed form,
            // and a null result becomes an empty list.
            var result = (_tree.Find(_searchTxt.EditedLine.Text.ToLowerInvariant().ReversHebrew())
                              ?? Enumerable.Empty<InviteFriendModel>()).ToList();
            return result;
        }

        #region Search related

        /// <summary>
        /// While the field is empty or shows the watermark, a touch clears it so typing starts from
        /// nothing.
        /// </summary>
        private void SearchTxtOnTouch(Node node, AbstractTouchEvent abstractTouchEvent)
        {
            if(!IsTextFilterExists)
                _searchTxt.EditedLine.Text = string.Empty;
        }

        /// <summary>
        /// Acts only when the length differs from the recorded text, so a change that keeps the
        /// length does not refilter. It records the current text, writes back the ReversHebrew
        /// form, then filters.
        /// </summary>
        private void OnSerachTextChanging(string newText)
        {
            // Выполнил как хак, но работает быстро и эфективно. Если слишком критично поменять на режим ошибки FormatedTextChanged
            if(_old.Length != _searchTxt.EditedLine.Text.Length)
            {
                _old = _searchTxt.EditedLine.Text;
                _searchTxt.EditedLine.Text = newText.ReversHebrew();
                ApplyFilter();
            }
        }

        /// <summary>
        /// True only for non-empty text that is not the watermark.
        /// </summary>
        private bool IsTextFilterExists => !(string.IsNullOrEmpty(_searchTxt.EditedLine.Text) || _searchTxt.EditedLine.Text == SerachWatermark);

        private void ApplyFilter()
        {
            if(!IsTextFilterExists)
            {
                SetFriendsList(_models);
            }
            else
            {
                var filteredfriends = GetFilteredFriends();
                // Union by Id appends any search result not yet in _models, so later unfiltered
                // views include it.
                _models = _models.Union(filteredfriends, new InviteFriendsComparer()).ToList();                
                SetFriendsList(filteredfriends);  
            }    
            // Re-run after every rebuild so the select-all box and invite button match the new
            // rows.
            UpdateSelectAllState();
        }

        /// <summary>
        /// Repeats the stretch-scale calculation from the text renderer, so the cursor can sit
        /// right after the rendered text.
        /// </summary>
        private void OnFormatedTextChanged(string text)
        {
            //-------------------------------------------- дублирую часть функционала из TextRendererNode'а для создания собственного курсора
            var scene = _searchTxt.GetPropertyMap();
            var stretchMode = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchMode").GetObject(_searchTxt);
            var size = (Size) _searchTxt.GetPropertyMap().GetPropertyHolder("Size").GetObject(_searchTxt);
            var stretchDirection = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchDirection").GetObject(_searchTxt);
            var textScale = Stretch.CalculateInverseScale((StretchMode) stretchMode, (StretchDirection)stretchDirection, size, _searchTxt.TextLineRenderer.TextBounds);
            //--------------------------------------------

            var width = (float) _searchTxt.TextLineRenderer.TextBounds.Width / textScale.X; // текущй размер строки 
            // Vertical offset of the cursor below the text origin.
            var cursorHeigh = (float) 16; // известно из .XML, расстояние до низа строки

            _cursor.TransformModel.Position =
                    new Vector2D(new Point( (int)width, (int)cursorHeigh));

            _cursor.TransformModel.Scale = 
                    new Vector2D(
                                 1.0f/textScale.X, 
                                 0.5f/textScale.Y); //скорректирую положение курсора при различном растяжении шрифта

            _cursor.Visible = true;
            // Keeps the end of the text in view by shifting the field left by the overflow.
            // Example: width 200, text 230, so X becomes start minus 30.
            if (width > size.Width)
            {
                var dif = (int) width - size.Width;
                var newXpos = (int) _searchTxtStartXpoz - dif;
                _searchTxt.TransformModel.Position = new Vector2D(new Point(newXpos, (int) _searchTxt.TransformModel.Position.Y));
                size = new Size(size.Width + dif, size.Height);
            }
        }
        #endregion

        /// <summary>
        /// Every 300 accumulated milliseconds the cursor visibility flips while real text is shown;
        /// on the watermark it stays hidden.
        /// </summary>
        public override void Update(GameTime time)
        {
            if (_searchTxt.EditedLine.Text != SerachWatermark)
            {
                _time += time.ElapsedTime.Milliseconds;

                if (_time >= _period) // мигание курсора раз в 0.3 секунды
                {
                    _time = 0;
                    if (_cursor.Visible)
                    {
                        _cursor.Visible = false;
                    }
                    else
                        _cursor.Visible = true;
                }
            }
            else
            {
                _cursor.Visible = false;
            }
            base.Update(time);
        }
    }

    /// <summary>
    /// Two friends are equal when their Ids match; ApplyFilter uses this comparer in its Union.
    /// </summary>
    public class InviteFriendsComparer : IEqualityComparer<InviteFriendModel>
    {
        public InviteFriendsComparer()
        { }

        public bool Equals(InviteFriendModel x, InviteFriendModel y)
        {
                return x.Id == y.Id;
        }

        public int GetHashCode(InviteFriendModel obj)
        {
			return obj.ToString().ToLower().GetHashCode();
        }
    }
}
