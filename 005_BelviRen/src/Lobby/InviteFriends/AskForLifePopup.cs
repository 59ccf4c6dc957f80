/*
 * Shows a searchable, scrolling list of friends with checkboxes, from which the player picks
 * people to ask for a life. InitializeControls wires the popup's nodes, sizes the table view,
 * builds the name prefix tree and sets the first selection, so it must run before SelectedItems,
 * RemoveFriends or any filtering. Each change to the search text reapplies the filter, which
 * rebuilds the scroll model through SetFriendsList and refreshes the select-all checkbox and
 * invite button. Without a select-all checkbox, ticking a row is limited to the maximum invitation
 * count, and Update blinks a text cursor placed by OnFormatedTextChanged.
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
using BelviRen.Common.Portable.Play.Hud.GasStation;
using BelviRen.Common.MVC;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Social.Utils;
using BelviRen.Utils;

namespace BelviRen.Lobby.InviteFriends
{
  public class AskForLifePopup : Screen
  {
    /// <summary>
    /// Replaced in InitializeControls by the search line's initial text, which IsTextFilterExists
    /// treats as "no filter".
    /// </summary>
    private string SerachWatermark = "SEARCH FRIENDS";

    /// <summary>
    /// Search text as it was at the last accepted change; only its length is compared in
    /// OnSerachTextChanging.
    /// </summary>
    private string _old = string.Empty;

    /// <summary>
    /// Master list that the unfiltered view shows; ApplyFilter merges filter results back into it
    /// and RemoveFriends shrinks it.
    /// </summary>
    private List<InviteFriendModel> _models;

    private readonly IUserAvatarProvider _userAvatarProvider;

    private readonly IDownloadTaskCreator _downloadTaskCreator;

    private readonly ScrollIconDownloader _downloader;

    private PrefixTree<InviteFriendModel> _tree;

    private CachedTableViewNode _tableView;

    private InviteFriendsScrollModel _model;

    private ButtonNode _quitButtonNode;

    private ButtonNode _inviteButtonNode;

    private CheckBoxNode _selectAllBtn;

    private TtfTextEditNode _searchTxt;

    /// <summary>
    /// The events start with empty handlers, so raising them never needs a null check.
    /// </summary>
    public event Action QuitButtonNodeClicked = () => { };

    public event Action AskForLifeButtonClicked = () => { };

    public event Action TooManyInvites = () => { };

    private readonly bool _defaultCheckboxesValue;

    private readonly int _maxInvitationsNumber;

    public AskForLifePopup(
      IEnumerable<BelviRenUser> items,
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
    /// Ids of the selected rows in the scroll model currently shown, so while a filter is active
    /// only the matching friends count.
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
      return menuNodesFactory.CreateInviteFriendsNode();
    }

    protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
    {
      menuNodesFactory.DestroyInviteFriendsNode(node);
    }

    /// <summary>
    /// Stops any avatar downloads still running before telling listeners the popup is closing.
    /// </summary>
    private void OnQuitButtonNodeClicked()
    {
      SoundsCommon.PlayButtonClick();

      StopDownloadsIfNeeded();

      QuitButtonNodeClicked();
    }

    private void OnAskLifeButtonNodeClicked()
    {
      SoundsCommon.PlayButtonClick();
      AskForLifeButtonClicked();
    }

    /// <summary>
    /// Sets every row to the checkbox's Down state (false when there is no checkbox), switching to
    /// the game context first, then refreshes the buttons.
    /// </summary>
    private async void OnSelectAllButtonClicked()
    {
      SoundsCommon.PlayButtonClick();

      if(_model != null)
      {
        await SwitchContext.To(_node.Game);
        _model.SelectAll(ApplySelectButtonActionSafe(button => button.Down, false));

        UpdateSelectAllState();
      }
    }
    
    /// <summary>
    /// Clears the checkbox, enables the invite button only while some row is selected, then sets
    /// Down again only if every row is selected.
    /// </summary>
    protected void UpdateSelectAllState()
    {
      if(_model != null)
      {
        ApplySelectButtonActionSafe(button => button.Down = false, false);
        if(_model.AreAnyModelsSelected())
        {
          EnableInviteButton();
        }
        else
        {
          DisableInviteButton();
        }
        ApplySelectButtonActionSafe(button => { var areAllModelsSelected = _model.AreAllModelsSelected(); button.Down = areAllModelsSelected; return areAllModelsSelected; }, false);
      }
    }

    public void EnableInviteButton()
    {
      _inviteButtonNode.StateMachine.SendEvent(new ParamEvent<string>("up2"));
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
      var stateHeader = node.FindById<Node>("stateHead");
      stateHeader.StateMachine.SendEvent(new ParamEvent<string>("ask"));

      _searchTxt.TextLineRenderer.StretchMode = StretchMode.None;
      // The text shown in the field at startup becomes the watermark that marks an empty search.
      SerachWatermark = _searchTxt.EditedLine.Text;

      _cursor = node.FindById<SpriteNode>("cursor");
      // The cursor is moved under the search field so the positions set in OnFormatedTextChanged
      // are relative to the text.
      _cursor.Parent.RemoveChild(_cursor, ComponentRemoveMode.Remove);
      _searchTxt.AddChild(_cursor);

      _quitButtonNode.Clicked += OnQuitButtonNodeClicked;
      _inviteButtonNode.Clicked += OnAskLifeButtonNodeClicked;

      ApplySelectButtonActionSafe(button => button.Clicked += OnSelectAllButtonClicked);
      _searchTxt.EditedLine.TextChanged += OnSerachTextChanging;
      _searchTxt.EditedLine.FormatedTextChanged += OnFormatedTextChanged;
      _searchTxt.TouchEvent += SearchTxtOnTouch;
      _searchTxtStartXpoz = _searchTxt.TransformModel.Position.X;

      // The resize nine-patch is measured before and after ViewUtils.Resize; e.g. a height going
      // from 400 to 520 gives a delta of 120, which moves bottomPat down by 120 and makes
      // centerTile 120 taller.
      var oldResizeSize = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;
      var newSize = ViewUtils.Resize(node);
      var newResizeSize = node.FindById<NinePatchNode>("resize").SpriteRenderer.Size;

      var bottomPat = node.FindById<Node>("bottomPat");
      var centerTile = node.FindById<TileNode>("centerTile");

      if(bottomPat != null)
      {
        var deltaDecorSize = new Size(newResizeSize.Width - oldResizeSize.Width, newResizeSize.Height - oldResizeSize.Height);
        bottomPat.TransformModel.Position = new Vector2D(bottomPat.TransformModel.Position.X, bottomPat.TransformModel.Position.Y + deltaDecorSize.Height);
        centerTile.SpriteRenderer.Size = new Size(newSize.Width, centerTile.SpriteRenderer.Size.Height + deltaDecorSize.Height);
      }

      _tableView = new CachedTableViewNode(_node.Game, 7)
      {
        BoundingRect = new Rectangle(0, 0, newSize.Width, newSize.Height)
      };
      var creator = new BelviRen.Common.Portable.Play.Hud.GasStation.StaticItemViewCreator<InviteFriendsItemView>(CreateInviteFriendsItemView);
      var scrollBinding = new InviteFriendsScrollBinding(creator);
      _tableView.Binding = scrollBinding;
      var playerHolder = node.FindById<Node>("playerHolder");
      playerHolder.AddChild(_tableView);

      // _tableView must already exist here, because SetFriendsList assigns its data model.
      SetFriendsList(_models);
      _tree = BuildTree(_models);

      // Rows start selected only if the default is true and either a select-all checkbox exists or
      // the list fits the limit; e.g. 12 friends with a limit of 10 and no checkbox start
      // unselected.
      _model.SelectAll(_defaultCheckboxesValue && (_selectAllBtn != null || _model.Models.Count() <= _maxInvitationsNumber));
      UpdateSelectAllState();
    }

    private void ApplySelectButtonActionSafe(Action<CheckBoxNode> action)
    {
      if(_selectAllBtn != null)
      {
        action(_selectAllBtn);
      }
    }

    /// <summary>
    /// Runs the action on the select-all checkbox, or returns defaultResult when the layout has
    /// none.
    /// </summary>
    private T ApplySelectButtonActionSafe<T>(Func<CheckBoxNode, T> action, T defaultResult = default(T))
    {
      return _selectAllBtn != null ? action(_selectAllBtn) : defaultResult;
    }

    /// <summary>
    /// Sorts by full name and wraps the list in a new scroll model, then starts avatar downloads
    /// for those rows.
    /// </summary>
    public void SetFriendsList(List<InviteFriendModel> friends)
    {
      friends = friends.OrderBy(x => x.User.FullName).ToList();
      _model = new InviteFriendsScrollModel(friends);
      _tableView.DataModel = _model;
      StartIconDownloads(friends, _model);
    }

    /// <summary>
    /// Builds one row view; its owner is the popup node, and a dispose action on the row removes
    /// both handlers again.
    /// </summary>
    private InviteFriendsItemView CreateInviteFriendsItemView()
    {
      var child = _menuNodesFactory.CreateInviteFriendsItemView();
      var avatar = _menuNodesFactory.CreateFriendAvatarNode();
      var itemView = new InviteFriendsItemView(child, avatar);
      itemView.SelectChbClick += HandleTooManyInvites;
      itemView.SelectChbClicked += UpdateSelectAllState;
      _node.AddOwnerhip(itemView);
      itemView.AddOwnerhip(new DisposeAction(() =>
      {
        itemView.SelectChbClicked -= UpdateSelectAllState;
        itemView.SelectChbClick -= HandleTooManyInvites;
      }));

      return itemView;
    }

    /// <summary>
    /// Returns whether a row click may go on; with no select-all checkbox and a limit of 10, the
    /// click is refused and TooManyInvites is raised once 10 rows are already selected.
    /// </summary>
    private bool HandleTooManyInvites()
    {
      if(_selectAllBtn != null)
      {
        return true;
      }
      if(_model.SelectedModelsCount < _maxInvitationsNumber)
      {
        return true;
      }
      TooManyInvites();
      return false;
    }

    public void RemoveFriends(List<string> friendIds)
    {
      // ToDictionary throws if two models share an Id; ids not in the list are ignored by Remove.
      var dictItems = _models.ToDictionary(key => key.Id, el => el);

      foreach(var id in friendIds)
      {
        dictItems.Remove(id);
      }

      _models = dictItems.Values.ToList();
      _tree = BuildTree(_models);
      // Selection is cleared before ApplyFilter builds the new scroll model from the shortened
      // list.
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

    private DownloadTask CreateDownloadTask(IconModelBase model)
    {
      // The downloader is only given InviteFriendModel lists from SetFriendsList, which this cast
      // relies on.
      var m = (InviteFriendModel)model;
      return _downloadTaskCreator.GetAvatarByUrlTask(m.Id, m.User.AvatarUrl, AvatarType.FriendAvatar);
    }

    /// <summary>
    /// Indexes each lowercased full name and every suffix that starts after a space, skipping a
    /// suffix whose first word has already appeared; "anna maria anna" inserts "anna maria anna"
    /// and "maria anna", but not the final "anna".
    /// </summary>
    private static PrefixTree<InviteFriendModel> BuildTree(IEnumerable<InviteFriendModel> data)
    {
      var pt = new PrefixTree<InviteFriendModel>();
      foreach(var record in data)
      {
        var fullName = record.User.FullName.ToLowerInvariant();
        var splitFullName = fullName.Split(' ');
        var hashOfSubsegments = new HashSet<string>();
        int subsegmentCout = 0;
        pt.Insert(fullName, record);
        hashOfSubsegments.Add(splitFullName[subsegmentCout]);
        int index = -1;
        // Each space found moves subsegmentCout to the next Split entry, so the word checked is
        // the first word of subName.
        while((index = fullName.IndexOf(' ', index + 1)) > -1)
        {
          subsegmentCout++;
          string subName = fullName.Substring(index + 1);
          if(hashOfSubsegments.Add(splitFullName[subsegmentCout]))
          {
            pt.Insert(subName, record);
          }
        }
      }

      return pt;
    }

    private List<InviteFriendModel> GetFilteredFriends()
    {
      // The search text goes through the same lowercasing as the tree keys, and a prefix with no
      // match yields an empty list.
      return (_tree.Find(_searchTxt.EditedLine.Text.ToLowerInvariant().ReversHebrew()) ?? Enumerable.Empty<InviteFriendModel>()).ToList();
    }

    private void SearchTxtOnTouch(Node node, AbstractTouchEvent abstractTouchEvent)
    {
      // The first touch on the field clears the watermark so the player types into an empty line.
      if(!IsTextFilterExists)
      {
        _searchTxt.EditedLine.Text = String.Empty;
      }
    }

    private void OnSerachTextChanging(string newText)
    {
      // Only a change in length is handled; _old is updated before the text is rewritten, so the
      // text written back does not filter twice if its length matches.
      if(_old.Length != _searchTxt.EditedLine.Text.Length)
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
        return !(string.IsNullOrEmpty(_searchTxt.EditedLine.Text) || _searchTxt.EditedLine.Text == SerachWatermark);
      }
    }

    /// <summary>
    /// With no filter the full list is shown; otherwise the matches are shown and any not already
    /// in _models are added to it using InviteFriendsComparer.
    /// </summary>
    private void ApplyFilter()
    {
      if(!IsTextFilterExists)
      {
        SetFriendsList(_models);
      }
      else
      {
        var filteredModels = GetFilteredFriends();
        _models = _models.Union(filteredModels, new InviteFriendsComparer()).ToList();
        SetFriendsList(filteredModels);
      }

      UpdateSelectAllState();
    }

    private void OnFormatedTextChanged(string text)
    {
      // The inverse stretch scale maps the rendered text width back to the field's own units, so
      // the cursor sits right after the last character.
      var propertyMap = _searchTxt.GetPropertyMap();
      object StretchMode = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchMode").GetObject(_searchTxt);
      Size Size = (Size)_searchTxt.GetPropertyMap().GetPropertyHolder("Size").GetObject(_searchTxt);
      object StretchDirection = _searchTxt.GetPropertyMap().GetPropertyHolder("StretchDirection").GetObject(_searchTxt);
      var scalle = Pulse.Renderers.Stretch.CalculateInverseScale((StretchMode)StretchMode, (StretchDirection)StretchDirection, Size, _searchTxt.TextLineRenderer.TextBounds);
      var newX = _searchTxt.TextLineRenderer.TextBounds.Width / scalle.X;
      int pozY = 16;

      _cursor.TransformModel.Position = new Vector2D(new Point((int)newX, pozY));
      _cursor.TransformModel.Scale = new Vector2D(1f / scalle.X, 0.5f / scalle.Y);
      _cursor.Visible = true;

      // When the text runs past the field width, the field is shifted left by the overflow from
      // its original X; a width of 200, text at 230 and a start X of 50 put it at 20.
      if(newX > Size.Width)
      {
        var delta = (int)newX - Size.Width;
        var newSearchTxtStartPozX = (int)_searchTxtStartXpoz - delta;
        _searchTxt.TransformModel.Position = new Vector2D(new Point(newSearchTxtStartPozX, (int)_searchTxt.TransformModel.Position.Y));
        Size = new Size(Size.Width + delta, Size.Height);
      }
    }


    private float _searchTxtStartXpoz;

    private Pulse.Scene.SpriteNode _cursor;

    private const int _period = 300;

    private int _time;

    public override void Update(Pulse.GameTime time)
    {
      // While real text is present the cursor toggles each time 300 ms have built up; with 16 ms
      // frames it flips about every 19 frames.
      if(_searchTxt.EditedLine.Text != SerachWatermark)
      {
        _time += time.ElapsedTime.Milliseconds;
        if(_time >= _period)
        {
          _time = 0;
          if(_cursor.Visible == false)
          {
            _cursor.Visible = true;
          }
          else
          {
            _cursor.Visible = false;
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
