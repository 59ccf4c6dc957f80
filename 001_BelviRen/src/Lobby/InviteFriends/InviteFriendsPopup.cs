/*
 * Shows a popup listing friends to invite, with a checkbox for each friend, a select-all checkbox,
 * a search field and close and invite buttons. InitializeControls wires the node's controls, sizes
 * the scroll area and hands the friend list to SetFriendsList. SetFriendsList wraps the list in an
 * InviteFriendsScrollModel, fills in avatars that are already downloaded and starts downloads for
 * the rest. Typing in the search field looks names up in a prefix tree built from the full list
 * and swaps the displayed model for the matches. Selection flags live on the shared
 * InviteFriendModel objects, so they persist across filtering, and SelectedItems reads the Ids of
 * the selected friends in the displayed model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Renderers;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Utils;
using BelviRen.Utils;
using Index = Pulse.MVC.Index;

namespace BelviRen.Lobby.InviteFriends
{
	public class InviteFriendsPopup : Screen
	{
		/// <summary>
		/// Blink interval for the search cursor in milliseconds, compared in Update against the
		/// accumulated _time.
		/// </summary>
		private const int _period = 300;
		/// <summary>
		/// Replaced in InitializeControls with whatever the search field shows at start; search
		/// text equal to it counts as no filter and hides the cursor.
		/// </summary>
		private string SerachWatermark = "SEARCH FRIENDS";

		public InviteFriendsPopup(IEnumerable<BelviRenUser> items, IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader, bool defaultCheckboxesValue = true)
		{
			_models = items.Select(info => new InviteFriendModel(info, _defaultCheckboxesValue)).ToList();

			_userAvatarProvider = userAvatarProvider;
			_downloadTaskCreator = downloadTaskCreator;
			_downloader = downloader;
			_defaultCheckboxesValue = defaultCheckboxesValue;
		}

		/// <summary>
		/// Reads only the currently displayed model, so while a search filter is applied, selected
		/// friends hidden by the filter are not included.
		/// </summary>
		public List<string> SelectedItems
		{
			get
			{
				return _model.Models.Where(m => m.Selected).Select(m => m.User.Id).ToList();
			}
		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			var node = menuNodesFactory.CreateInviteFriendsNode();
			return node;
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyInviteFriendsNode(node);
		}

		/// <summary>
		/// Text recorded at the last handled change; OnSerachTextChanging acts only when the
		/// current text length differs from the length of this one.
		/// </summary>
		private string _old = string.Empty;

		/// <summary>
		/// Each add or remove swaps the delegate with Interlocked.CompareExchange and retries if
		/// another thread replaced it between the read and the swap, so concurrent subscriptions do
		/// not overwrite each other.
		/// </summary>
		public event Action QuitButtonNodeClicked
		{
			add
			{
				Action action;
				var a = _quitButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action + value;
					a = Interlocked.CompareExchange(ref _quitButtonNodeClicked, action2, action);
				} while (a != action);
			}

			remove
			{
				Action action;
				var a = _quitButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action - value;
					a = Interlocked.CompareExchange(ref _quitButtonNodeClicked, action2, action);
				} while (a != action);
			}
		}
		/// <summary>
		/// Starts as an empty delegate, so the click handlers can invoke it with no subscribers and
		/// without a null check.
		/// </summary>
		private Action _quitButtonNodeClicked = delegate
		{
		};

		/// <summary>
		/// Same compare-and-swap subscription as QuitButtonNodeClicked.
		/// </summary>
		public event Action InviteButtonNodeClicked
		{
			add
			{
				Action action;
				var a = _inviteButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action + value;
					a = Interlocked.CompareExchange(ref _inviteButtonNodeClicked, action2, action);
				} while (a != action);
			}

			remove
			{
				Action action;
				var a = _inviteButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action - value;
					a = Interlocked.CompareExchange(ref _inviteButtonNodeClicked, action2, action);
				} while (a != action);
			}
		}
		private Action _inviteButtonNodeClicked = delegate
		{
		};

		public event Action RestartButtonNodeClicked
		{
			add
			{
				Action action;
				var a = _restartButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action + value;
					a = Interlocked.CompareExchange(ref _restartButtonNodeClicked, action2, action);
				} while (a != action);
			}

			remove
			{
				Action action;
				var a = _restartButtonNodeClicked;
				do
				{
					action = a;
					var action2 = action - value;
					a = Interlocked.CompareExchange(ref _restartButtonNodeClicked, action2, action);
				} while (a != action);
			}
		}
		private Action _restartButtonNodeClicked = delegate
		{
		};

		/// <summary>
		/// Stops pending avatar downloads before notifying listeners of the quit.
		/// </summary>
		private void OnQuitButtonNodeClicked()
		{
			SoundsCommon.PlayButtonClick();
			StopDownloadsIfNeeded();
			
			_quitButtonNodeClicked();
		}

		private void OnInviteButtonNodeClicked()
		{
			SoundsCommon.PlayButtonClick();
			_inviteButtonNodeClicked();
		}

		/// <summary>
		/// After switching to the game's context, applies the checkbox's current Down state to
		/// every displayed friend and then refreshes the invite button and checkbox.
		/// </summary>
		private async void OnSelectAllButtonClicked()
		{
			SoundsCommon.PlayButtonClick();
			if (_model == null) return;
			await SwitchContext.To(_node.Game);
			_model.SelectAll(_selectAllBtn.Down);
			UpdateSelectAllState();
		}

		/// <summary>
		/// Enables the invite button only while at least one displayed friend is selected, and
		/// checks select-all only when all of them are; an empty list disables invite and leaves
		/// select-all unchecked.
		/// </summary>
		protected void UpdateSelectAllState()
		{
			if (_model == null) return;
			_selectAllBtn.Down = false;
			if (_model.AreAnyModelsSelected())
			{
				_inviteButtonNode.StateMachine.SendEvent(new ParamEvent<string>("up"));
			}
			else
			{
				_inviteButtonNode.StateMachine.SendEvent(new ParamEvent<string>("dis"));
			}
			_selectAllBtn.Down = _model.AreAllModelsSelected();
		}


		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);
			_quitButtonNode = node.FindById<ButtonNode>("closeBtn");
			_inviteButtonNode = node.FindById<ButtonNode>("inviteBtn");
			_selectAllBtn = node.FindById<CheckBoxNode>("selectAll");
			_searchTxt = node.FindById<TextRendererEditNode>("invite");
			// Takes the watermark from the field's initial text, so IsTextFilterExists and Update
			// compare against what is actually shown.
			SerachWatermark = _searchTxt.EditedLine.Text;
			_cursor = node.FindById<SpriteNode>("cursor");
			// Moves the cursor sprite under the search field so the positions set in
			// OnFormatedTextChanged are relative to the field.
			_cursor.Parent.RemoveChild(_cursor);
			_searchTxt.AddChild(_cursor);

			_quitButtonNode.Clicked += OnQuitButtonNodeClicked;
			_inviteButtonNode.Clicked += OnInviteButtonNodeClicked;
			_selectAllBtn.Clicked += OnSelectAllButtonClicked;
			_searchTxt.EditedLine.TextChanged += OnSerachTextChanging;
			_searchTxt.EditedLine.FormatedTextChanged += OnFormatedTextChanged;
			_searchTxt.TouchEvent += SearchTxtOnTouch;

			// The nine-patch size before and after ViewUtils.Resize gives how much the layout
			// grew; for example, 400x300 becoming 400x360 moves bottomPat down 60, and centerTile
			// becomes 60 taller and as wide as the scroll area.
			var originSrcSize = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;
			var scrollSize = ViewUtils.Resize(node);
			var newSrcSize = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;

			var bottomPat = node.FindById<Node>("bottomPat");
			var centerTile = node.FindById<TileNode>("centerTile");

			if (bottomPat != null)
			{
				var deltaSize = new Size(newSrcSize.Width - originSrcSize.Width, newSrcSize.Height - originSrcSize.Height);

				bottomPat.TransformModel.Position = new Vector2D(bottomPat.TransformModel.Position.X, bottomPat.TransformModel.Position.Y + deltaSize.Height);

				centerTile.SpriteRenderer.Size = new Size(scrollSize.Width, centerTile.SpriteRenderer.Size.Height + deltaSize.Height);
			}

			_tableView = new TableViewNode(_node.Game)
			{
				BoundingRect = new Rectangle(0, 0, scrollSize.Width, scrollSize.Height)
			};

			const int visibleViewsProcessesInFrame = 40;
			const int maxIconLoaddingsPerFrame = 20;

			// Caps the child view creator's per-frame counts at the friend count: 15 friends give
			// 15 and 15, while 100 friends give 40 and 20.
			var initialUnvisibleIconLoadersCount = Math.Min(visibleViewsProcessesInFrame, _models.Count());
			var initialIconLoadingsPerFrame = Math.Min(maxIconLoaddingsPerFrame, _models.Count());

			var childViewProvider = new ChildViewCreator<InviteFriendsItemView>(
				CreateInviteFriendsItemView,
				initialIconLoadingsPerFrame,
				initialUnvisibleIconLoadersCount
			);

			var binding = new InviteFriendsScrollBinding(childViewProvider);
			_tableView.Binding = binding;
			var tableViewNode = node.FindById<Node>("playerHolder");
			tableViewNode.AddChild(_tableView);

			// SetFriendsList must run first because it creates _model, which the SelectAll and
			// UpdateSelectAllState calls below use.
			SetFriendsList(_models);

			_tree = BuildTree(_models);
			_model.SelectAll(_defaultCheckboxesValue);
			UpdateSelectAllState();
		}

		/// <summary>
		/// Icons already cached are filled in before the model is built, so only the remaining
		/// friends go to the downloader together with the new model. Each call replaces the
		/// displayed model, which keeps the given list by reference.
		/// </summary>
		public void SetFriendsList(List<InviteFriendModel> friends)
		{
			var friendsToLoadIcons = LoadReadyIcons(friends);
			_model = new InviteFriendsScrollModel(friends);
			_tableView.DataModel = _model;
			StartIconDownloads(friendsToLoadIcons, _model);
		}

		/// <summary>
		/// Builds one row view per call: its checkbox refreshes the select-all state, the popup
		/// node takes ownership of the view, and the unsubscription is registered with the view as
		/// a DisposeAction.
		/// </summary>
		private InviteFriendsItemView CreateInviteFriendsItemView()
		{
			var node = _menuNodesFactory.CreateInviteFriendsItemView();
			var item = new InviteFriendsItemView(node);
			item.SelectChbClicked += UpdateSelectAllState;

			_node.AddOwnerhip(item);
			item.AddOwnerhip(new DisposeAction(() => { item.SelectChbClicked -= UpdateSelectAllState; }));

			return item;
		}

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel)
		{
			base.Create(menuNodesFactory, topPanel);
		}

		/// <summary>
		/// Rebuilds the full list without the given Ids, then rebuilds the display and the search
		/// tree and clears the selection; unknown Ids are ignored, and ToDictionary throws if two
		/// models share an Id.
		/// </summary>
		public void RemoveFriends(List<string> friendIds)
		{
			var models = _models.ToDictionary(key => key.Id, el => el);
			foreach (var id in friendIds)
			{
				models.Remove(id);
			}
			_models = models.Values.ToList();
			SetFriendsList(_models);
			_tree = BuildTree(_models);
			_model.SelectAll(false);
			UpdateSelectAllState();
		}

		/// <summary>
		/// Returns the friends that still need an icon: those whose avatar URL has no ready
		/// download task and those whose task gave no icon; friends with a cached icon get their
		/// Icon set here.
		/// </summary>
		private List<InviteFriendModel> LoadReadyIcons(List<InviteFriendModel> models)
		{
			var toLoadModels = new List<InviteFriendModel>();
			var iconTasks = _userAvatarProvider.GetReadyDownloadTasksByUrl();
			foreach (var model in models)
			{
				if (iconTasks.ContainsKey(model.User.AvatarUrl))
				{
					model.Icon = _userAvatarProvider.TryGetIcon(iconTasks[model.User.AvatarUrl]);
					if (model.Icon == null)
					{
						toLoadModels.Add(model);
					}
				}
				else
				{
					toLoadModels.Add(model);
				}
			}
			return toLoadModels;
		}

		private void StartIconDownloads(IEnumerable<IconModelBase> friendsToLoadIcons, IUpdatableScrollModel scrollModel)
		{
			_downloader.StartIconDownloads(friendsToLoadIcons, scrollModel, CreateDownloadTask);
		}

		protected void StopDownloadsIfNeeded()
		{
			_downloader.StopDownloadsIfNeeded();
		}

		/// <summary>
		/// The cast throws InvalidCastException for any model that is not an InviteFriendModel.
		/// </summary>
		private DownloadTask CreateDownloadTask(IconModelBase model)
		{
			InviteFriendModel realModel = (InviteFriendModel)model;
			return _downloadTaskCreator.GetAvatarByUrlTask(realModel.Id, realModel.User.AvatarUrl);
		}

		/// <summary>
		/// Indexes each friend under the lowercased full name and under every suffix that starts
		/// after a space, so a search matches any word of the name as a prefix. A suffix is skipped
		/// when its first word was already seen: "anna maria anna" is inserted as "anna maria anna"
		/// and "maria anna", but not as "anna".
		/// </summary>
		private static PrefixTree<InviteFriendModel> BuildTree(IEnumerable<InviteFriendModel> data)
		{
			var result = new PrefixTree<InviteFriendModel>();
			foreach (var model in data)
			{
				string name = model.User.FullName.ToLowerInvariant();
				var nameArray = name.Split(' ');
				var treeNodes = new HashSet<string>();
				var current = 0;

				result.Insert(name, model);
				treeNodes.Add(nameArray[current]);

				var index = -1;
				// Split and this IndexOf walk both advance once per space, so nameArray[current]
				// is the word that starts at index + 1.
				while ((index = name.IndexOf(' ', index + 1)) > -1)
				{
					current++;
					var partName = name.Substring(index + 1);
					if (treeNodes.Add(nameArray[current]))
						result.Insert(partName, model);
				}
			}

			return result;
		}

		/// <summary>
		/// Applies the same lowercasing as BuildTree, plus ReversHebrew, to the search text; a null
		/// lookup result becomes an empty list.
		/// </summary>
		private List<InviteFriendModel> GetFilteredFriends()
		{
			return (_tree.Find(_searchTxt.EditedLine.Text.ToLowerInvariant().ReversHebrew()) ??
							 Enumerable.Empty<InviteFriendModel>()).ToList();
		}

		private void OnRestartButtonNodeClicked()
		{
			SoundsCommon.PlayButtonClick();
			_restartButtonNodeClicked();
		}

		/// <summary>
		/// Touching the field while it shows the watermark or nothing clears it, so typing starts
		/// from empty.
		/// </summary>
		private void SearchTxtOnTouch(Node node, AbstractTouchEvent abstractTouchEvent)
		{
			if (!IsTextFilterExists)
			{
				_searchTxt.EditedLine.Text = string.Empty;
			}
		}

		/// <summary>
		/// Handles only changes in length: it stores the current text, rewrites the field with
		/// ReversHebrew applied to the new text and reapplies the filter.
		/// </summary>
		private void OnSerachTextChanging(string newText)
		{
			if (_old.Length != _searchTxt.EditedLine.Text.Length)
			{
				_old = _searchTxt.EditedLine.Text;
				_searchTxt.EditedLine.Text = newText.ReversHebrew();
				ApplyFilter();
			}
		}

		private bool IsTextFilterExists
		{
			get
			{
				return !string.IsNullOrEmpty(_searchTxt.EditedLine.Text) && _searchTxt.EditedLine.Text != SerachWatermark;
			}
		}

		/// <summary>
		/// Without a real filter the full list is shown again; otherwise only the matches are
		/// shown, and any match missing from _models by Id is added to _models.
		/// </summary>
		private void ApplyFilter()
		{
			if (!IsTextFilterExists)
			{
				_filtered = false;
				SetFriendsList(_models);
			}
			else
			{
				var friendsToAdd = GetFilteredFriends();

				_models = _models.Union(friendsToAdd, new InviteFriendsComparer()).ToList();

				SetFriendsList(friendsToAdd);
				_filtered = true;
			}

			UpdateSelectAllState();
		}


		/// <summary>
		/// Places the cursor at the end of the rendered text, converting the width back through the
		/// field's stretch scale: text 120 wide with invScale.X 2 puts the cursor at x 60 with a
		/// horizontal scale of 0.5. The y position stays 16, and the vertical scale is 0.5 divided
		/// by invScale.Y.
		/// </summary>
		private void OnFormatedTextChanged(string text)
		{
			_searchTxt.GetPropertyMap();
			var stretchMode = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchMode").GetObject(_searchTxt);
			var size = _searchTxt.GetPropertyMap().GetPropertyHolder("Size").GetObject(_searchTxt);
			var stretchDir = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchDirection").GetObject(_searchTxt);
			var invScale = Stretch.CalculateInverseScale((StretchMode) stretchMode, (StretchDirection) stretchDir, (Size) size,
				_searchTxt.TextLineRenderer.TextBounds);
			var x = _searchTxt.TextLineRenderer.TextBounds.Width/invScale.X;
			const int y = 16;
			
			_cursor.TransformModel.Position = new Vector2D(new Point((int) x, y));
			_cursor.TransformModel.Scale = new Vector2D(1/invScale.X, 0.5f/invScale.Y);
			_cursor.Visible = true;
		}

		/// <summary>
		/// While the text differs from the watermark, the cursor toggles its visibility each time
		/// 300 ms of elapsed time accumulate; while the watermark shows, it stays hidden.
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
			}else
			{
				_cursor.Visible = false;
			}
			base.Update(time);
		}

		/// <summary>
		/// Full friend list, kept apart from _model, which holds only the rows currently displayed.
		/// </summary>
		private List<InviteFriendModel> _models;
		private readonly IUserAvatarProvider _userAvatarProvider;
		private readonly IDownloadTaskCreator _downloadTaskCreator;
		private readonly ScrollIconDownloader _downloader;
		/// <summary>
		/// Search index over _models, rebuilt in InitializeControls and RemoveFriends.
		/// </summary>
		private PrefixTree<InviteFriendModel> _tree;
		private TableViewNode _tableView;
		private InviteFriendsScrollModel _model;
		private ButtonNode _quitButtonNode;
		private ButtonNode _inviteButtonNode;
		private CheckBoxNode _selectAllBtn;
		private TextRendererEditNode _searchTxt;
		private readonly bool _defaultCheckboxesValue;
		private int _time;
		private SpriteNode _cursor;
		private bool _filtered;
	}

	public class InviteFriendsComparer : IEqualityComparer<InviteFriendModel>
	{
		/// <summary>
		/// Models are equal when their Ids match; ApplyFilter's Union relies on this so that a
		/// friend already in the list is not added again.
		/// </summary>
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
