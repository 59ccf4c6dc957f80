/*
 * Runs the lobby scoreboard: a cached, scrollable table of leaderboard rows built from friends,
 * bots and the player, kept sorted by score, plus the actions a row can trigger. Create must run
 * before any other method, because it builds the table view, scroll model and scroll bar that the
 * rest uses. Init then fills placeholder rows and subscribes to score board and profile changes.
 * UpdateModel rebuilds every row, starts avatar downloads, sorts, ranks and publishes the player's
 * position, while UpdatePlayerModel only refreshes the player's row when the profile high score
 * has moved. Rival and bragged states live in the social info service, are copied onto rows, and
 * are written back when rewards are collected, lives are asked for or bots are reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.CachedTable;
using BelviRen.Common.Contests;
using BelviRen.Common.MVC;
using BelviRen.Common.Portable.Play.Hud.GasStation;
using BelviRen.Common.Portable.Social.Services;
using static BelviRen.Common.Rival;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Play.Rivals;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Vehicle = BelviRen.Social.Network.Api.Common.Dto.Vehicle;

namespace BelviRen.Lobby
{
	internal class Scoreboard
	{
		/// <summary>
		/// Number of row views the table keeps cached, and also the number of blank placeholder
		/// rows CreateEmptyModels fills in.
		/// </summary>
		private const int CacheSize = 6;

		private readonly IUserAvatarProvider _userAvatarProvider;
		private readonly IDownloadTaskCreator _downloadTaskCreator;
		private readonly ScrollIconDownloader _downloader;
		private readonly IGiftService _giftSevice;
		private readonly IRateUsHandler _rateUsHandler;
		private readonly IContestsInfoHolder _contestsInfoHolder;
		private readonly IInvitationService _invitationService;

		private MenuNodesFactory _menuNodesFactory;
		private Profile _profile;
		private CachedTableViewNode _tableView;
		private LeaderBoardScrollModel _leaderBoard;
		private IScoreBoardHolder _scoreBoardHolder;
		private TextRendererNode _days;
		private Node _node;
		private LeaderBoardItemView _item;
		private GameConfig _gameConfig;
		private IUserInfoHolder _userInfoHolder;
		private ToastsSystem _toastSystem;
		private Size _listItemAvatarSize;
		private IScoreBoardSocialInfo _scoreBoardSocialInfo;
		/// <summary>
		/// Whether rival features are on. UpdateModel copies it into every row's RivalEnabled,
		/// GetRewards returns nothing while it is false, and only SetUnlocked changes it.
		/// </summary>
		private bool _unlocked;
		private ChallengeSystem _challengeSystem;
		private Node _playerHolder;
		private ScrollBarNode _scrollBar;
		private LobbyStage _lobbyStage;
		private IAnalyticsService _analyticsService;
		private MessageConfig _messageConfig;
		private ISocialConnector _socialConnector;
		/// <summary>
		/// Base positions of the onboarding arrow and mask, captured on the first ScrollToRival
		/// call only, so that later calls offset from the same base instead of adding up.
		/// </summary>
		private Vector2D? _originalArrowPosition;
		private Vector2D? _originalMaskPosition;
		private Node _root;
		private TileNode _tileScroll;

		public Scoreboard(IUserAvatarProvider userAvatarProvider,
						  IDownloadTaskCreator downloadTaskCreator,
						  ScrollIconDownloader downloader,
						  IGiftService giftSevice,
						  IRateUsHandler rateUsHandler,
						  MenuNodesFactory menuNodesFactory,
						  IScoreBoardSocialInfo scoreBoardSocialInfo,
						  ToastsSystem toastSystem,
						  IUserInfoHolder userInfoHolder,
						  ChallengeSystem challengeSystem,
						  IScoreBoardHolder scoreBoardHolder,
						  IAnalyticsService analyticsService,
						  IContestsInfoHolder contestsInfoHolder,
						  IInvitationService invitationService)
		{
			_userAvatarProvider = userAvatarProvider;
			_downloadTaskCreator = downloadTaskCreator;
			_downloader = downloader;
			_giftSevice = giftSevice;
			_rateUsHandler = rateUsHandler;
			_menuNodesFactory = menuNodesFactory;
			_toastSystem = toastSystem;
			_scoreBoardSocialInfo = scoreBoardSocialInfo;
			_challengeSystem = challengeSystem;
			_userInfoHolder = userInfoHolder;
			_scoreBoardHolder = scoreBoardHolder;
			_analyticsService = analyticsService;
			_contestsInfoHolder = contestsInfoHolder;
			_invitationService = invitationService;
		}

		public void Create(Node node, GameConfig gameConfig, Profile profile, LobbyStage lobbyStage, ISocialConnector socialConnector, MessageConfig messageConfig)
		{
			_root = node;
			_gameConfig = gameConfig;
			_profile = profile;
			_lobbyStage = lobbyStage;
			_socialConnector = socialConnector;
			_messageConfig = messageConfig;
			_node = node.FindById("scoreboard");
			// A row view is built here only to read the avatar size that CreateDownloadTask later
			// requests; it is disposed as soon as the size is read.
			using (var item = CreateLeaderboardItemView())
			{
				_listItemAvatarSize = item.ListItemAvatarSize;
			}

			_days = _node.FindById<TextRendererNode>("days");
			// The available size returned by Resize sets both the table's bounds and the tiled
			// background's height; ResizeTable later compares against it.
			var viewSize = node.Resize();
			_tableView = new CachedTableViewNode(node.Game, CacheSize)
			{
				BoundingRect = new Rectangle(0, 0, viewSize.Width, viewSize.Height)
			};
			var factory = new StaticItemViewCreator<LeaderBoardItemView>(CreateLeaderboardItemView);
			var binding = new LeaderBoardScrollBinding(factory);
			var mask = node.FindById<MaskModelNode>("scaling_mask");
			_tileScroll = node.FindById<TileNode>("tileScroll");
			var holder = node.FindById<Node>("scrollholder");
			_playerHolder = node.FindById<Node>("playerHolder");
			// The tiled background keeps its width and is stretched to the view height.
			_tileScroll.SpriteRenderer.Size = new Size(_tileScroll.SpriteRenderer.Size.Width, viewSize.Height);
			_scrollBar = _menuNodesFactory.CreateScrollBarNode(node);
			_scrollBar.Style = ScrollBarStyle.DependsContent;
			// The scroll bar uses the mask's effect, so it is clipped the same way as the list.
			_scrollBar.Effect = mask.Effect;
			_leaderBoard = new LeaderBoardScrollModel();
			holder.AddChild(_scrollBar);
			_playerHolder.AddChild(_tableView);
			_tableView.Binding = binding;
			_tableView.DataModel = _leaderBoard;
			_tableView.VerticalBar = _scrollBar;
		}

		/// <summary>
		/// Does nothing unless the available height differs from the table's current height.
		/// Otherwise it re-applies the background height, bounds and scroll parameters, then
		/// scrolls to the player's row; if no row is the player, FindIndex passes -1 through.
		/// </summary>
		public void ResizeTable()
		{
			var viewSize = _root.Resize();
			var height = _tableView.BoundingRect.Height;
			if (height != viewSize.Height)
			{
				_tileScroll.SpriteRenderer.Size = new Size(_tileScroll.SpriteRenderer.Size.Width, viewSize.Height);
				_tableView.BoundingRect = new Rectangle(viewSize);
				_tableView.ScrollBehaviour.SetParams(new Size(_tableView.BoundingRect.Width, _tableView.BoundingRect.Height),
													 new Size(_tableView.ContentSize.Width, _tableView.ContentSize.Height));
				_scrollBar.Parent.BoundingRect = _tableView.BoundingRect;
				_tableView.VerticalBar = _scrollBar;
				var models = _leaderBoard.Models;
				ScrollToItem(models.FindIndex(m => m.IsPlayer));
			}
		}

		public void Init()
		{
			// Bots are reset before the placeholders are laid down, so the table shows CacheSize
			// empty rows until the first real UpdateModel. Each call of Init adds both handlers
			// again.
			_scoreBoardHolder.ResetBots();
			CreateEmptyModels();
			_scoreBoardHolder.ScoreBoardChanged += OnScoreBoardChanged;
			// The gem and life animation flags are ignored; any profile change only re-checks the
			// player's row.
			_userInfoHolder.ProfileChanged += (animateGems, animateLives) => OnProfileChanged();
		}

		public void CreateEmptyModels()
		{
			var scrollModels = new List<LeaderBoardModel>(CacheSize);
			for (int i = 0; i < CacheSize; i++)
			{
				scrollModels.Add(new LeaderBoardModel());
			}

			// Reassigning DataModel after SetData is the pattern used throughout to make the table
			// pick up a new row list.
			_leaderBoard.SetData(scrollModels);
			_tableView.DataModel = _leaderBoard;
		}

		public void BlockScoreboard()
		{
			_tableView.IsTouchable = false;
		}

		public void UnblockScoreboard()
		{
			_tableView.IsTouchable = true;
		}

		public void UpdateScoreboardResetTime(int days)
		{
			_days.EditedLine.Text = days.ToCommaSeparatedString();
		}

		private void OnProfileChanged()
		{
			UpdatePlayerModel();
		}

		private void OnScoreBoardChanged()
		{
			UpdateModel();
		}

		/// <summary>
		/// Each given social id is stored as Overtaken in the social info service no matter its
		/// score, and as Bragged only if it also appears in rivalsToBrag. On the matching visible
		/// row, BraggedState is always updated, but RivalState and the row refresh happen only when
		/// that row's score is non-zero. Returns the user ids produced by UpdatePlayerModel.
		/// </summary>
		public List<string> UpdatePlayerAndRivals(List<string> rivals, List<GameRival> rivalsToBrag)
		{
			var models = _leaderBoard.Models;
			for (int i = 0; i < rivals.Count; i++)
			{
				var socialId = rivals[i];
				var rival = rivalsToBrag.Where(t => t.SocialId == socialId).FirstOrDefault();
				var braggedState = rival == null ? BraggedState.Nobody : BraggedState.Bragged;
				_scoreBoardSocialInfo.SetRivalState(socialId, State.Overtaken);
				_scoreBoardSocialInfo.SetBraggedState(socialId, braggedState);
				for (int j = 0; j < models.Count; j++)
				{
					var model = models[j];
					if (model.SocialId == socialId)
					{
						model.BraggedState = braggedState;
						if (model.Score != 0)
						{
							model.RivalState = State.Overtaken;
							_leaderBoard.UpdateModel(model);
						}

						break;
					}
				}
			}

			return UpdatePlayerModel();
		}

		/// <summary>
		/// Returns the index of the first player row, or 0 when there is none, so UpdatePlayerModel
		/// then fills whatever row sits first and marks it as the player.
		/// </summary>
		private int GetPlayerPosition(List<LeaderBoardModel> models)
		{
			var playerPosition = 0;
			for (var index = 0; index < models.Count; index++)
			{
				if (!models[index].IsPlayer) continue;
				playerPosition = index;
				break;
			}

			return playerPosition;
		}

		/// <summary>
		/// Does nothing and returns an empty list unless the player's row score differs from the
		/// profile high score. Otherwise it refills and re-sorts, and collects the user ids of
		/// friend rows whose score lies between the row's old score and the new high score,
		/// inclusive. Example: old 100, new 250 gives friends scoring 100 to 250. When the score
		/// dropped, the range is empty.
		/// </summary>
		private List<string> UpdatePlayerModel()
		{
			var modelsToLoadIcons = new List<string>();
			var models = _leaderBoard.Models;
			var playerPosition = GetPlayerPosition(models);
			var playerModel = models[playerPosition];
			var oldScore = playerModel.Score;
			var oldProfileScore = _profile.HighScore;
			if (playerModel.Score != _profile.HighScore)
			{
				FillPlayerModel(playerModel);

				SortModels(models);
				for (var index = 0; index < models.Count; index++)
				{
					var model = models[index];

					if (model.IsPlayer || model.IsBot) continue;
					if (model.Score <= oldProfileScore && model.Score >= oldScore)
						modelsToLoadIcons.Add(model.UserId);
				}

				_leaderBoard.SetData(models);
				_tableView.DataModel = _leaderBoard;
			}

			return modelsToLoadIcons;
		}

		private void SortModels(List<LeaderBoardModel> models)
		{
			// Orders rows from highest to lowest score. List.Sort is not stable, so rows with
			// equal scores may swap places between calls.
			models.Sort((a, b) => (int) (b.Score - a.Score));
			var playerPosition = 0;
			for (var index = 0; index < models.Count; index++)
			{
				if (!models[index].IsPlayer) continue;
				playerPosition = index;
				break;
			}

			// The player's index, or 0 if no row is the player, goes to both the user info holder
			// and the challenge system.
			_userInfoHolder.ScoreboardPosition = playerPosition;
			_challengeSystem.PlayerScoreboardPosition(playerPosition);

			for (var index = 0; index < models.Count; index++)
			{
				var model = models[index];
				// Ranks start at 1. Passed marks every row below the player; with the player at
				// index 2, rows from index 3 on are Passed.
				model.Rank = index + 1;
				model.Passed = index > playerPosition;
			}
		}

		private void FillPlayerModel(LeaderBoardModel model)
		{
			// KingOfRoad and UserId are set only when user info is available; otherwise the row
			// keeps whatever it held before. Name is always cleared.
			var user = _userInfoHolder.GetUserInfo();
			model.Name = string.Empty;
			model.Level = _profile.Level;
			model.Score = _profile.HighScore;
			model.CurrentVehicleIndex = _profile.SelectedVehicle;
			model.CurrentVehicle = _profile.VehiclesParams[_profile.SelectedVehicle];
			model.IsPlayer = true;
			model.SocialId = _userInfoHolder.SocialId;
			model.AvatarId = _userInfoHolder.Profile.AvatarId;
			model.HighScoreEver = _profile.HighScoreEver;
			if (user != null)
			{
				model.KingOfRoad = user.KingOfRoad;
				model.UserId = user.UserId;
			}
		}

		public void UpdateModel()
		{
			// A null friend list counts as empty. Capacity leaves one slot for the player's row,
			// which is added after the rival states are applied.
			var friends = _scoreBoardHolder.GetFriends() ?? new List<User>();
			var bots = _scoreBoardHolder.GetBots();

			var models = new List<LeaderBoardModel>(bots.Count + friends.Count + 1);
			AddFriends(models, friends);
			AddBots(models, bots);
			foreach (var model in models)
			{
				var state = _scoreBoardSocialInfo.GetRivalState(model.SocialId);
				var braggedState = _scoreBoardSocialInfo.GetBraggedState(model.SocialId);
				model.LifeSendTime = (_scoreBoardSocialInfo.GetLifeSendTime(model.SocialId)).UnixTimestampToDateTime();
				// Overtaken is kept as stored. Any other row scoring above the profile high score
				// becomes Hunt and has its section removed from the social info service; rows at
				// or below it keep their stored state.
				if (state != State.Overtaken)
				{
					if (model.Score > _userInfoHolder.Profile.HighScore)
					{
						state = State.Hunt;
						_scoreBoardSocialInfo.RemoveSection(model.SocialId);
					}
				}

				model.RivalState = state;
				model.BraggedState = braggedState;
				model.RivalEnabled = _unlocked;
			}

			var playerModel = new LeaderBoardModel();
			FillPlayerModel(playerModel);
			models.Add(playerModel);
			var modelsToLoadImage = new List<LeaderBoardModel>();
			modelsToLoadImage.AddRange(models);

			// The player's own avatar is downloaded only in social mode.
			if (!_userInfoHolder.IsSocialMode)
			{
				var m = modelsToLoadImage.Find(p => p.IsPlayer);
				if (m != null)
				{
					modelsToLoadImage.Remove(m);
				}
			}

			// Downloads start before sorting and get references to the same row objects and scroll
			// model, so finished icons land on the right rows after sorting.
			StartIconDownloads(modelsToLoadImage, _leaderBoard);
			SortModels(models);
			_leaderBoard.SetData(models);
			_tableView.DataModel = _leaderBoard;
			_scrollBar.Parent.BoundingRect = _tableView.BoundingRect;
			_tableView.VerticalBar = _scrollBar;
			// With no onboarding the view scrolls to the player. Onboarding 7 instead scrolls to
			// the rival and moves the onboarding arrow and mask. Any other onboarding leaves the
			// offset unchanged.
			if (_lobbyStage.Onboarding == null)
			{
				ScrollToItem(models.FindIndex(m => m.IsPlayer));
			}

			if (_lobbyStage.Onboarding != null && _lobbyStage.Onboarding.Id == 7)
			{
				ScrollToRival();
			}
		}

		public IList<LeaderBoardModel> GetRewards()
		{
			// Returns the live row list while unlocked, or a new empty list otherwise.
			if (_unlocked)
			{
				return _leaderBoard.Models;
			}

			return new List<LeaderBoardModel>();
		}

		private void StartIconDownloads(List<LeaderBoardModel> modelsToLoadIcons, IUpdatableScrollModel scrollModel)
		{
			_downloader.StartIconDownloads(modelsToLoadIcons, scrollModel, CreateDownloadTask);
		}

		private DownloadTask CreateDownloadTask(IconModelBase model)
		{
			// Any model that is not a LeaderBoardModel throws InvalidCastException here. The
			// avatar is fetched by social id at the size measured in Create.
			var friendModel = (LeaderBoardModel) model;
			return _downloadTaskCreator.GetAvatarBySocialIdTask(friendModel.SocialId, friendModel.AvatarId, _listItemAvatarSize, AvatarType.FriendAvatar);
		}

		private void AddFriends(List<LeaderBoardModel> models, IReadOnlyList<User> friends)
		{
			for (int i = 0; i < friends.Count; i++)
			{
				var model = new LeaderBoardModel();
				var friend = friends[i];
				model.Name = friend.Name.GetShortUserName();
				// Level and Score are read through Value, and Score is narrowed to int. A missing
				// VehicleWon becomes vehicle 0 with no upgrades.
				model.Level = friend.Level.Value;
				model.Score = (int) friend.Score.Value;
				model.HighScoreEver = friend.HighScoreEver ?? 0;
				model.UserId = friend.UserId;
				model.KingOfRoad = friend.KingOfRoad;
				model.VehicleWon = friend.VehicleWon ?? new Vehicle {Id = 0, MachineGun = 0, ShieldLevel = 0};
				model.SocialId = friend.SocialId;
				model.AvatarId = friend.Avatar;
				models.Add(model);
			}
		}

		private void AddBots(List<LeaderBoardModel> models, IReadOnlyList<Bot> bots)
		{
			for (int i = 0; i < bots.Count; i++)
			{
				var model = new LeaderBoardModel();
				var bot = bots[i];
				// The name comes from the config by list position rather than from the bot, so the
				// config must list at least as many names as there are bots.
				var name = _gameConfig.BotParams.Names[i];
				model.Name = name;
				model.Level = bot.Level;
				model.Score = bot.Score;
				// HighScoreEver is the larger of the bot's current score and its stored best.
				model.HighScoreEver = bot.Score > bot.HighScoreEver ? bot.Score : bot.HighScoreEver;
				model.VehicleWon = new Vehicle
				{
					Id = i,
					MachineGun = 0,
					ShieldLevel = 0
				};
				// The bot id doubles as its social id, so bots share the social info lookups that
				// friends use.
				model.SocialId = bot.Id.ToString();
				model.BotId = bot.Id;
				models.Add(model);
			}
		}

		/// <summary>
		/// Serves both the one-off size measurement in Create and the table's item factory. Each
		/// view wires Collect and SendLife to this class, and _node takes ownership of the item and
		/// avatar nodes. _item ends up holding the most recently created view, which
		/// ReturnTargetButton uses.
		/// </summary>
		private LeaderBoardItemView CreateLeaderboardItemView()
		{
			var item = _menuNodesFactory.CreateLeaderBoardItemView();
			var car = _menuNodesFactory.CreatePlayerNode();
			var holder = item.FindById<Node>("carHolder");
			holder.AddChild(car);
			var avatar = _menuNodesFactory.CreateFriendAvatarNode();
			var view = new LeaderBoardItemView(item, avatar, car, _gameConfig, _lobbyStage, _userInfoHolder, _analyticsService);
			_item = view;
			view.Collect += OnRivalCollect;
			view.SendLife += OnAskLife;
			_node.AddOwnerhip(item);
			_node.AddOwnerhip(avatar);

			return view;
		}

		public ButtonNode ReturnTargetButton()
		{
			return _item.ReturnTargetButton();
		}

		private void OnAskLife(LeaderBoardModel model)
		{
			// The send time is recorded first and read back, so the refreshed row shows the new
			// timestamp.
			_scoreBoardSocialInfo.TrackSendLife(model.SocialId);
			model.LifeSendTime = _scoreBoardSocialInfo.GetLifeSendTime(model.SocialId).UnixTimestampToDateTime();
			_leaderBoard.UpdateModel(model);
			if (!model.IsBot && !string.IsNullOrEmpty(model.SocialId))
			{
				_giftSevice.AskForGift(new List<string> {model.SocialId});
			}

			// Rows with BotId 0 get a social message and an invitation entry; bot rows count
			// toward the challenge instead. The toast shows in both cases.
			if (model.BotId == 0)
			{
				FuncEx.Do(
					FuncEx.Try<Exception>(
						FuncEx.Make(
							() => _socialConnector.SendMessage(2, _messageConfig.AskForLifeMessage, _messageConfig.AskLink,
															  _messageConfig.AskButtonText, new[] {model.SocialId}))));
				_invitationService.AddInvitationsForFriends(new List<string> {model.SocialId});
			}
			else
			{
				_challengeSystem.FriendAskedForGift(1);
			}

			_toastSystem.ShowAskingGift();
		}

		private void OnRivalCollect(LeaderBoardModel model)
		{
			if (model.RivalState == State.Overtaken)
			{
				// Each collect pays the configured gems. The stored count minus one is what
				// remains: a count of 3 leaves 2 and the row stays Overtaken, while a count of 1
				// leaves 0 and the row becomes Collected.
				var timesCount = _scoreBoardSocialInfo.GetRivalStateCount(model.SocialId) - 1;
				_profile.AddGems(_gameConfig.ScoreboardRivalReward, true);
				_toastSystem.ShowRivalReward(_gameConfig.ScoreboardRivalReward, model.BotId, model.SocialId, model.BraggedState, model.Icon);

				if (timesCount <= 0)
				{
					model.RivalState = State.Collected;
					timesCount = 0;
				}

				_scoreBoardSocialInfo.CollectRivalReward(model.SocialId, model.RivalState, timesCount);
				_leaderBoard.UpdateModel(model);
				// The rate-us check runs only after a reward was actually paid.
				_rateUsHandler.DoRateUsIfNeeded();
			}
		}

		/// <summary>
		/// Builds one bot for each configured name. Example: profile level 5 with offset 2 and
		/// start level 3 gives level 7; multiplier 10 and factor 4 give 280, raised to 300 if
		/// StartScore is 300. HighScoreEver is the profile's stored best for that bot, or the
		/// score, and never below the score. Ids start at 1, so 0 never names a bot. Every config
		/// array and profile.Bots must be at least as long as Names.
		/// </summary>
		private Bot[] GenerateBots(GameConfig.BotParamsConfig botParams, Profile profile)
		{
			var botsCount = botParams.Names.Length;
			var bots = new Bot[botsCount];
			for (var i = 0; i < botsCount; i++)
			{
				var level = MathHelper.Clamp(profile.Level + botParams.Level[i], botParams.StartLevel[i], int.MaxValue);
				var score = MathHelper.Clamp(level * botParams.ScoreMultiplier * botParams.Score[i], botParams.StartScore[i], int.MaxValue);
				var highScoreEver = MathHelper.Clamp(profile.Bots[i] != null ? profile.Bots[i].HighScoreEver : score, score, int.MaxValue);
				var bot = new Bot
				{
					Id = i + 1,
					Name = botParams.Names[i],
					Level = level,
					Score = score,
					HighScoreEver = highScoreEver
				};
				bots[i] = bot;
			}

			return bots;
		}

		public void UpdateBots()
		{
			// Bots are regenerated from the current profile, stored, shown, and then the profile
			// is saved.
			var bots = GenerateBots(_gameConfig.BotParams, _profile);
			_scoreBoardHolder.SetBots(bots);
			UpdateModel();
			_userInfoHolder.SaveProfile();
		}

		public void Reset()
		{
			// The player's high score drops to the configured reset value. Each bot's score
			// returns to its StartScore, while its name and level are kept and HighScoreEver keeps
			// the larger of the old best and the score being discarded.
			_profile.HighScore = _gameConfig.ScoreboardResetValue;
			var param = _gameConfig.BotParams;
			var bots = _scoreBoardHolder.GetBots().ToList();
			for (var i = 0; i < bots.Count; i++)
			{
				var highScoreEver = bots[i].HighScoreEver;
				if (bots[i].Score > bots[i].HighScoreEver)
				{
					highScoreEver = bots[i].Score;
				}

				var bot = new Bot
				{
					Id = i + 1,
					Name = bots[i].Name,
					Level = bots[i].Level,
					Score = param.StartScore[i],
					HighScoreEver = highScoreEver
				};
				bots[i] = bot;
			}

			_scoreBoardHolder.SetBots(bots);
			// Rival records are cleared before the rebuild, so no row stays Overtaken afterwards.
			_scoreBoardSocialInfo.CleanRivals();
			UpdateModel();
			_userInfoHolder.SaveProfile();
		}

		public void SetFbMode(bool b)
		{
			_node.StateMachine.SendEvent(new ParamEvent<string>(b ? "FB" : "noFB"));
		}

		public void SetUnlocked(bool unlocked, bool animation)
		{
			// Runs when the value changes or when an animation is requested. Visible rows are
			// staggered by half a second each in visible order, so the third visible row waits
			// 1.0s. Invalidate then redraws the rows.
			if (_unlocked != unlocked || animation)
			{
				var models = _leaderBoard.Models;
				for (int i = 0; i < models.Count; i++)
				{
					var model = models[i];
					model.RivalEnabled = unlocked;
				}

				if (animation)
				{
					var visibleModels = _tableView.VisibleIndexes();
					for (int i = 0; i < visibleModels.Count; i++)
					{
						var index = visibleModels[i];
						var model = models[index.Index.Row];
						model.ShowRivalAnimationDelay = 0.5f * i;
					}
				}

				_leaderBoard.Invalidate();
				_unlocked = unlocked;
			}
		}

		/// <summary>
		/// Row height is the content height divided by the row count. The index is clamped so the
		/// last page never scrolls past the end. Example: content 600 over 10 rows gives 60; a 240
		/// view fits 4 rows, so index 8 is clamped to 6 and the offset is 360, which is the bottom.
		/// </summary>
		private void ScrollToItem(int index)
		{
			var scrollModels = _leaderBoard.Models;
			var height = _tableView.ContentSize.Height/scrollModels.Count;
			var itemsOnScreen = _tableView.BoundingRect.Height/height;
			var maxPossibleOffset = height * itemsOnScreen;
			var maxPossibleIndex = scrollModels.Count - itemsOnScreen;

			var additonalOffset = 0;
			if (maxPossibleIndex <= index)
			{
				if (maxPossibleIndex > 0)
				{
					// Adds the difference between the whole rows that fit and the actual visible
					// height, applied only when the index was clamped.
					additonalOffset = maxPossibleOffset - _tableView.BoundingRect.Height;
				}

				index = maxPossibleIndex;
			}

			_tableView.ContentOffset = new Vector2D(0, height * index + additonalOffset);
		}

		/// <summary>
		/// Requires an active onboarding. It targets the lowest Overtaken row, or row 0 if none,
		/// and places it at the bottom of the view. Example: content 600, 10 rows of 60 and a 240
		/// view with the rival at index 2 give positionIndex 7 and offset -60. The offset becomes
		/// 0, the usable height 180, and the arrow and mask move 120 below their base.
		/// </summary>
		public void ScrollToRival()
		{
			var arrow = _lobbyStage.Onboarding.Node.FindById<Node>("movePos");
			var mask = _lobbyStage.Onboarding.Node.FindById<MaskModelNode>("moved_mask");
			var boundingRectHeight = _tableView.BoundingRect.Height;
			var models = _leaderBoard.Models;
			var rivalPos = 0;
			for (var i = models.Count - 1; i >= 0; i--)
			{
				var model = models[i];
				if (model.RivalState == State.Overtaken)
				{
					rivalPos = i;
					break;
				}
			}

			var cellHeight = _tableView.ContentSize.Height / models.Count;
			var positionIndex = models.Count - rivalPos - 1;
			var offset = _tableView.ContentSize.Height - _tableView.BoundingRect.Height - positionIndex * cellHeight;
			if (offset < 0)
			{
				boundingRectHeight += offset;
				offset = 0;
			}

			SetOriginalPositions(arrow.TransformModel.Position, mask.MaskModel.Position);
			if (_originalMaskPosition == null || _originalArrowPosition == null)
			{
				return;
			}

			mask.MaskModel.Position = _originalMaskPosition.Value + new Vector2D(0, boundingRectHeight - cellHeight);

			arrow.TransformModel.Position = _originalArrowPosition.Value + new Vector2D(0, boundingRectHeight - cellHeight);
			_tableView.ContentOffset = new Vector2D(0, offset);
		}

		private void SetOriginalPositions(Vector2D originalArrowPosition, Vector2D originalMaskPosition)
		{
			// Only the first value seen for each position is stored.
			if (_originalArrowPosition == null)
			{
				_originalArrowPosition = originalArrowPosition;
			}

			if (_originalMaskPosition == null)
			{
				_originalMaskPosition = originalMaskPosition;
			}
		}
	}
}
