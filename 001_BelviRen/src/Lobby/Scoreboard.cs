/*
 * Builds and maintains a lobby leaderboard that ranks the player against friends and configured
 * bots in a scrolling table. Create wires the scene nodes, the table view and scroll bar to a
 * LeaderBoardScrollModel, and must run before Init or any later method, since they all use the
 * nodes and model it sets up. Init seeds bots when none are stored, builds the list and subscribes
 * to score board and profile changes. UpdateModel rebuilds every row from friends, bots and the
 * player, applies rival and bragged state, loads avatars, sorts by score and scrolls. Item views
 * raise Collect and SendLife, which pay gem rewards, send gifts and update the affected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pulse;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Menu;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Play.Rivals;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby
{
    class Scoreboard
    {
        private MenuNodesFactory _menuNodesFactory;

        private Profile _profile;

        private TableViewNode _tableView;
        private LeaderBoardScrollModel _leaderBoard;
        /// <summary>
        /// Source of the friends and bots lists; bot changes made here are written back through
        /// SetBots.
        /// </summary>
        private IScoreBoardHolder _scoreBoardHolder;

        private TextRendererNode _days;
        private Node _node;
        /// <summary>
        /// Holds the most recently created item view; ReturnTargetButton reads its button.
        /// </summary>
        private LeaderBoardItemView _item;
        private GameConfig _gameConfig;
        private IUserInfoHolder _userInfoHolder;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        private readonly IGiftService _giftSevice;
        private readonly IRateUsHandler _rateUsHandler;
        private ToastsSystem _toastSystem;
        /// <summary>
        /// Read once in Create from a temporary item view and used for every avatar download
        /// request.
        /// </summary>
        private Size _listItemAvatarSize;
        private IScoreBoardSocialInfo _scoreBoardSocialInfo;
        /// <summary>
        /// Whether rival rewards are enabled; copied into each row's RivalEnabled and gates
        /// GetRewards.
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
        /// Captured on the first ScrollToRival call so later calls offset from the same base
        /// instead of adding to an already moved position.
        /// </summary>
        private Vector2D? _originalArrowPosition = null;
        private Vector2D? _originalMaskPosition = null;

        /// <summary>
        /// Only stores services; no scene work happens until Create.
        /// </summary>
        public Scoreboard(IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader, IGiftService giftSevice, IRateUsHandler rateUsHandler)
        {
            _userAvatarProvider = userAvatarProvider;
            _downloadTaskCreator = downloadTaskCreator;
            _downloader = downloader;
            _giftSevice = giftSevice;
            _rateUsHandler = rateUsHandler;
        }

        public void Create(Node node, MenuNodesFactory menuNodesFactory, GameConfig gameConfig, Profile profile,
            IScoreBoardHolder scoreBoardHolder, IUserInfoHolder userInfoHolder,
            IScoreBoardSocialInfo scoreBoardSocialInfo, ToastsSystem toastSystem, ChallengeSystem challengeSystem,
            LobbyStage lobbyStage, IAnalyticsService analyticsService, ISocialConnector socialConnector,
            MessageConfig messageConfig)
        {
            _menuNodesFactory = menuNodesFactory;
            _gameConfig = gameConfig;
            _profile = profile;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _scoreBoardHolder = scoreBoardHolder;
            _lobbyStage = lobbyStage;
            _userInfoHolder = userInfoHolder;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _analyticsService = analyticsService;
            _socialConnector = socialConnector;
            _messageConfig = messageConfig;

            // Must be set before any item view is created, because CreateLeaderboardItemView hands
            // node ownership to it.
            _node = node.FindById("scoreboard");

            // This view is built only to read its avatar size and is disposed when the using block
            // ends.
            using (LeaderBoardItemView itemView = CreateLeaderboardItemView())
            {
                _listItemAvatarSize = itemView.ListItemAvatarSize;
            }

            _days = _node.FindById<TextRendererNode>("days");

            // The table fills the resized node, starting at its origin.
            Size size = node.Resize();
            _tableView = new TableViewNode(node.Game)
            {
                BoundingRect = new Rectangle(0, 0, size.Width, size.Height)
            };

            // The creator is given a preferred reserve of 5 and a maximum reserve of 40 item
            // views.
            var childViewCreator = new ChildViewCreator<LeaderBoardItemView>(CreateLeaderboardItemView, preferredReserve: 5, maximumReserve: 40);
            var binding = new LeaderBoardScrollBinding(childViewCreator);

            var scalingMask = node.FindById<MaskModelNode>("scaling_mask");
            var scrollTile = node.FindById<TileNode>("tileScroll");
            var scrollHolder = node.FindById<Node>("scrollholder");
            _playerHolder = node.FindById<Node>("playerHolder");

            // Stretches the scroll tile to the table height while keeping its width.
            scrollTile.SpriteRenderer.Size = new Size(scrollTile.SpriteRenderer.Size.Width, size.Height);

            _scrollBar = _menuNodesFactory.CreateScrollBarNode(node);
            _scrollBar.Style = ScrollBarStyle.NoPagesOverflowContent;
            // The scroll bar takes the same effect as the scaling mask.
            _scrollBar.Effect = scalingMask.Effect;

            _leaderBoard = new LeaderBoardScrollModel();

            scrollHolder.AddChild(_scrollBar);
            _playerHolder.AddChild(_tableView);
            _tableView.Binding = binding;
            _tableView.DataModel = _leaderBoard;
            _tableView.VerticalBar = _scrollBar;
        }

        public void Init()
        {
            // Bots come from the config only when the holder has none, so stored bots keep their
            // scores.
            if (_scoreBoardHolder.GetBots() == null)
                ResetBots();

            UpdateModel();

            _scoreBoardHolder.ScoreBoardChanged += OnScoreBoardChanged;
            // Each call adds another subscription to both events, so calling Init again makes
            // every change run the handlers once more; the lambda cannot be detached later.
            _userInfoHolder.ProfileChanged += (obj) => OnProfileChanged();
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
            // The day count is shown through the project's ToCommaSeparatedString extension.
            _days.EditedLine.Text = days.ToCommaSeparatedString();
        }

        private void ResetBots()
        {
            // The number of bots follows the configured names; StartLevel and StartScore are read
            // at the same indices, so they need at least as many entries.
            int botCount = _gameConfig.BotParams.Names.Length;
            Bot[] bots = new Bot[botCount];

            var botParams = _gameConfig.BotParams;

            for (int i = 0; i < botCount; i++)
            {
                // Ids start at 1, so friend rows, which never set BotId, are told apart from bots
                // by BotId 0 in OnSendLife.
                bots[i] = new Bot
                {
                    Id = i + 1,
                    Name = botParams.Names[i],
                    Level = botParams.StartLevel[i],
                    Score = botParams.StartScore[i],
                    HighScoreEver = botParams.StartScore[i]
                };
            }

            _scoreBoardHolder.SetBots(bots);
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
        /// Keeps the first word and the initial of the second: "Anna Maria Smith" becomes "Anna
        /// M.", "Anna" stays "Anna", and null or empty input is returned unchanged.
        /// </summary>
        private string GetShortUserName(string sourceName)
        {
            string shortName = sourceName;

            if (!string.IsNullOrEmpty(sourceName))
            {
                string[] names = sourceName.Split(' ');
                if (names.Length >= 1)
                {
                    shortName = names[0];
                    // With a double space the second part is empty, so "Anna  Smith" yields just
                    // "Anna".
                    if (names.Length >= 2 && names[1].Length > 0)
                        shortName = shortName + ' ' + names[1][0] + '.';
                }
            }

            return shortName;
        }

        /// <summary>
        /// Marks each listed social id as overtaken in the social info, with NeedBrag when it also
        /// appears in rivalsToBrag and Silent otherwise, then returns the rivals found by
        /// UpdatePlayerModel.
        /// </summary>
        public List<string> UpdatePlayerAndRivals(List<string> rivals, List<GameRival> rivalsToBrag)
        {
            List<LeaderBoardModel> models = _leaderBoard.Models;

            for (int i = 0; i < rivals.Count; i++)
            {
                string socialId = rivals[i];

                var gameRival = rivalsToBrag.Where(t => t.SocialId == socialId).FirstOrDefault();
                Rival.BraggedState braggedState = gameRival != null ? Rival.BraggedState.NeedBrag : Rival.BraggedState.Silent;

                _scoreBoardSocialInfo.SetRivalState(socialId, Rival.State.Overtaken);
                _scoreBoardSocialInfo.SetBraggedState(socialId, braggedState);

                for (int j = 0; j < models.Count; j++)
                {
                    LeaderBoardModel model = models[j];
                    if (model.SocialId == socialId)
                    {
                        model.BraggedState = braggedState;
                        // A matching row with score 0 gets only its bragged state; its rival state
                        // is left as is and the scroll model is not told of the change, though the
                        // social info already records it as overtaken.
                        if (model.Score == 0)
                        {
                            break;
                        }

                        model.RivalState = Rival.State.Overtaken;
                        _leaderBoard.UpdateModel(model);
                        break;
                    }
                }
            }

            return UpdatePlayerModel();
        }

        /// <summary>
        /// Returns the index of the first player row, or 0 when none exists, so callers then read
        /// row 0 as the player.
        /// </summary>
        private int GetPlayerPosition(List<LeaderBoardModel> models)
        {
            int playerPosition = 0;
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].IsPlayer)
                {
                    playerPosition = i;
                    break;
                }
            }
            return playerPosition;
        }

        /// <summary>
        /// Acts only when the player row's score differs from the profile high score; otherwise the
        /// list is left alone and an empty list returned.
        /// </summary>
        private List<string> UpdatePlayerModel()
        {
            List<string> newRivals = new List<string>();

            List<LeaderBoardModel> models = _leaderBoard.Models;
            int playerPosition = GetPlayerPosition(models);
            LeaderBoardModel model = models[playerPosition];
            // The old score is read before FillPlayerModel overwrites it, since the rival range
            // below needs both ends.
            long oldScore = model.Score;
            long newScore = _profile.HighScore;
            if (model.Score != _profile.HighScore)
            {
                FillPlayerModel(model);
                SortModels(models);

                for (int i = 0; i < models.Count; i++)
                {
                    LeaderBoardModel m = models[i];
                    // Friends, not bots, whose score lies in the inclusive range from old to new
                    // score are returned; with old 100 and new 250, a friend at 200 is included
                    // and one at 300 is not. If the score fell, the range is empty.
                    if (!m.IsPlayer && !m.IsBot && m.Score <= newScore && m.Score >= oldScore)
                        newRivals.Add(m.UserId);
                }

                _leaderBoard.SetData(models);
                // Reassigns the data model after SetData, as UpdateModel does.
                _tableView.DataModel = _leaderBoard;
            }

            return newRivals;
        }

        private void SortModels(List<LeaderBoardModel> models)
        {
            // Sort models
            models.Sort(delegate(LeaderBoardModel a, LeaderBoardModel b) { return (int)(b.Score - a.Score); });

            // Calculate player position
            int playerPosition = 0;
            for (int i = 0; i < models.Count; i++)
            {
                if (models[i].IsPlayer)
                {
                    playerPosition = i;
                    break;
                }
            }

            // The sorted position is pushed to the user info holder and the challenge system
            // before ranks are written.
            _userInfoHolder.ScoreboardPosition = playerPosition;
            _challengeSystem.PlayerScoreboardPosition(playerPosition);
            // Set ranks & passed flags
            for (int i = 0; i < models.Count; i++)
            {
                LeaderBoardModel model = models[i];
                model.Rank = i + 1;
                // Ranks are 1-based, and only rows below the player are marked passed: with the
                // player at index 2, rows 3 and on are passed and rows 0 to 2 are not.
                model.Passed = i > playerPosition;
            }
        }

        private void FillPlayerModel(LeaderBoardModel model)
        {
            User user = _userInfoHolder.GetUserInfo();
            // The player row's name is always set to empty.
            model.Name = string.Empty;
            model.Level = _profile.Level;
            model.Score = _profile.HighScore;
            model.CurrentVehicleIndex = _profile.SelectedVehicle;
            // The selected vehicle index must be valid in VehiclesParams.
            model.CurrentVehicle = _profile.VehiclesParams[_profile.SelectedVehicle];
            model.IsPlayer = true;
            model.SocialId = _userInfoHolder.SocialId;
            model.AvatarId = _userInfoHolder.Profile.AvatarId;
            model.HighScoreEver = _profile.HighScoreEver;

            // UserId is only set when user info is available; otherwise the model keeps whatever
            // UserId it already had.
            if (user != null)
                model.UserId = user.UserId;
        }

        public void UpdateModel()
        {
            IReadOnlyList<User> friends = _scoreBoardHolder.GetFriends();
            // A null friend list counts as empty; the bots list has no such check, so GetBots must
            // return a list, which Init ensures through ResetBots.
            if (friends == null)
                friends = new List<User>();
            IReadOnlyList<Bot> bots = _scoreBoardHolder.GetBots();

            // Capacity covers friends, bots and the single player row.
            List<LeaderBoardModel> models = new List<LeaderBoardModel>(bots.Count + friends.Count + 1);
            AddFriends(models, friends);
            AddBots(models, bots);

            // This loop runs before the player row is added, so only friend and bot rows get
            // rival, bragged and life-send data.
            for (int i = 0; i < models.Count; i++)
            {
                LeaderBoardModel model = models[i];
                Rival.State rivalState = _scoreBoardSocialInfo.GetRivalState(model.SocialId);
                Rival.BraggedState braggedState = _scoreBoardSocialInfo.GetBraggedState(model.SocialId);
                model.LifeSendTime = _scoreBoardSocialInfo.GetLifeSendTime(model.SocialId).UnixTimestampToDateTime();
                // A row scoring above the player's profile high score becomes Hunt unless already
                // Overtaken, and its section is removed from the social info.
                if (rivalState != Rival.State.Overtaken && model.Score > _userInfoHolder.Profile.HighScore)
                {
                    rivalState = Rival.State.Hunt;
                    _scoreBoardSocialInfo.RemoveSection(model.SocialId);
                }

                model.RivalState = rivalState;
                model.BraggedState = braggedState;
                model.RivalEnabled = _unlocked;
            }

            LeaderBoardModel playerModel = new LeaderBoardModel();
            FillPlayerModel(playerModel);
            models.Add(playerModel);

            // A separate copy is filtered for icon loading so the removal below does not touch the
            // rows to display.
            List<LeaderBoardModel> friendsToLoadIcons = new List<LeaderBoardModel>();
            friendsToLoadIcons.AddRange(models);

            // Outside social mode the player row gets no avatar; bots and rows with no social id
            // are skipped later in LoadReadyIcons.
            if (!_userInfoHolder.IsSocialMode)
            {
                var playerModelToRemove = friendsToLoadIcons.Find(p => p.IsPlayer);
                if (playerModelToRemove != null)
                {
                    friendsToLoadIcons.Remove(playerModelToRemove);
                }
            }

            // Cached icons are applied at once; only rows still missing an icon go to the
            // downloader, which is given the scroll model to update.
            var loadedUsers = LoadReadyIcons(friendsToLoadIcons);
            StartIconDownloads(loadedUsers, _leaderBoard);

            SortModels(models);

            _leaderBoard.SetData(models);
            _tableView.DataModel = _leaderBoard;
            // The scroll bar's parent is matched to the table bounds on every rebuild.
            _scrollBar.Parent.BoundingRect = _tableView.BoundingRect;
            _tableView.VerticalBar = _scrollBar;

            // With no onboarding the view scrolls to the player; an onboarding with Id 7 scrolls
            // to the lowest overtaken rival instead, and any other onboarding leaves the offset
            // unchanged.
            if (_lobbyStage.Onboarding == null)
                ScrollToItem(models.FindIndex(m => m.IsPlayer));
            if(_lobbyStage.Onboarding != null && _lobbyStage.Onboarding.Id == 7)
                ScrollToRival();

            // The scroll bar is shown only from 5 rows upward.
            _scrollBar.Visible = models.Count >= 5;
        }

        public IList<LeaderBoardModel> GetRewards()
        {
            // Returns the live row list when unlocked, or a new empty list otherwise.
            if (_unlocked)
                return _leaderBoard.Models;

            return new List<LeaderBoardModel>();
        }

        /// <summary>
        /// Applies any icon the avatar provider already has and returns the non-bot rows with a
        /// social id that still need a download.
        /// </summary>
        private List<LeaderBoardModel> LoadReadyIcons(List<LeaderBoardModel> models)
        {
            List<LeaderBoardModel> friendsToLoadIcons = new List<LeaderBoardModel>();
            foreach (LeaderBoardModel model in models)
            {
                if (model.SocialId != null && !model.IsBot)
                {
                    Texture2D texture = _userAvatarProvider.TryGetIcon(CreateDownloadTask(model));
                    if (texture != null)
                        model.Icon = texture;
                    else
                        friendsToLoadIcons.Add(model);
                }
            }

            return friendsToLoadIcons;
        }

        private void StartIconDownloads(IEnumerable<IconModelBase> friendsToLoadIcons, IUpdatableScrollModel scrollModel)
        {
            _downloader.StartIconDownloads(friendsToLoadIcons, scrollModel, CreateDownloadTask);
        }

        private DownloadTask CreateDownloadTask(IconModelBase model)
        {
            // The cast through object requires every model passed here to be a LeaderBoardModel,
            // or it throws InvalidCastException.
            LeaderBoardModel friendModel = (LeaderBoardModel)(object)model;
            // Falls back to the social id when the row has no avatar id.
            string avatarId = friendModel.AvatarId ?? friendModel.SocialId;
            return _downloadTaskCreator.GetAvatarBySocialIdTask(avatarId, _listItemAvatarSize);
        }

        private void AddFriends(List<LeaderBoardModel> models, IReadOnlyList<User> friends)
        {
            for (int i = 0; i < friends.Count; i++)
            {
                LeaderBoardModel model = new LeaderBoardModel();
                User friend = friends[i];
                model.Name = GetShortUserName(friend.Name);
                model.Level = friend.Level.Value;
                // The friend score is cast to int before being stored.
                model.Score = (int)friend.Score.Value;
                model.HighScoreEver = friend.HighScoreEver ?? 0;
                model.UserId = friend.UserId;
                // A friend with no won vehicle gets a default one with Id 0 and no upgrades.
                model.VehicleWon = friend.VehicleWon ?? new Vehicle { Id = 0, MachineGun = 0, ShieldLevel = 0 };
                model.SocialId = friend.SocialId;
                model.AvatarId = friend.Avatar;

                models.Add(model);
            }
        }

        private void AddBots(List<LeaderBoardModel> models, IReadOnlyList<Bot> bots)
        {
            for (int i = 0; i < bots.Count; i++)
            {
                LeaderBoardModel model = new LeaderBoardModel();
                Bot bot = bots[i];
                // The name comes from the config at the same index, not from bot.Name, so the
                // config needs at least as many names as there are stored bots.
                string name = _gameConfig.BotParams.Names[i];
                model.Name = name;
                model.Level = bot.Level;
                model.Score = bot.Score;
                // The larger of the current score and the stored best becomes HighScoreEver.
                model.HighScoreEver = bot.Score > bot.HighScoreEver ? bot.Score : bot.HighScoreEver;
                model.VehicleWon = new Vehicle { Id = i, MachineGun = 0, ShieldLevel = 0 };
                // The bot id as a string is the key for social info lookups, so bot 3 is stored
                // under "3".
                model.SocialId = bot.Id.ToString();
                model.BotId = bot.Id;

                models.Add(model);
            }
        }

        private LeaderBoardItemView CreateLeaderboardItemView()
        {
            Node itemView = _menuNodesFactory.CreateLeaderBoardItemView();
            Node bod = _menuNodesFactory.CreatePlayerNode();
            Node carHolder = itemView.FindById<Node>("carHolder");

            Node playerCarBody = bod.FindById<Node>("body");
            // Scales the player node per axis to fit the car holder: a holder of 120 by 60 and a
            // body of 240 by 80 give a scale of 0.5 by 0.75.
            bod.TransformModel.Scale = new Vector2D(
                (float)carHolder.BoundingRect.Width / (float)playerCarBody.BoundingRect.Width,
                (float)carHolder.BoundingRect.Height / (float)playerCarBody.BoundingRect.Height
            );
            carHolder.AddChild(bod);

            Node icon = _menuNodesFactory.CreateFriendAvatarNode();
            LeaderBoardItemView item = new LeaderBoardItemView(itemView, icon, bod, _gameConfig,
                _lobbyStage, _userInfoHolder, _analyticsService);
            _item = item;
            // Each created view is wired to the collect and send-life handlers, and its nodes are
            // handed to the scoreboard node for ownership.
            item.Collect += OnRivalCollect;
            item.SendLife += OnSendLife;
            _node.AddOwnerhip(itemView);
            _node.AddOwnerhip(icon);

            return item;
        }

        public ButtonNode ReturnTargetButton()
        {
            return _item.ReturnTargetButton();
        }

        private void OnSendLife(LeaderBoardModel model)
        {
            // The send is tracked first so the time read back on the next line is the new one.
            _scoreBoardSocialInfo.TrackSendLife(model.SocialId);

            model.LifeSendTime = _scoreBoardSocialInfo.GetLifeSendTime(model.SocialId).UnixTimestampToDateTime();

            _leaderBoard.UpdateModel(model);

            // Gifts go only to non-bot rows that have a social id.
            if (!model.IsBot && !string.IsNullOrEmpty(model.SocialId))
                _giftSevice.SendGift(model.SocialId);

            _challengeSystem.GiftSendedToFriend();

            // The lives message goes only to rows with BotId 0, which are the friend rows.
            if (model.BotId == 0)
            {
                string text = _messageConfig.LivesMessage;
                string picture = _messageConfig.LivesLink;
                string btnText = _messageConfig.LivesButtonText;
                _socialConnector.SendMessageAsync(MessageType.Lives, text, picture, btnText, new[] { model.SocialId });
            }

            _toastSystem.ShowSedingGift();
        }

        private void OnRivalCollect(LeaderBoardModel model)
        {
            // Only overtaken rows pay out; a collect on any other state does nothing.
            if (model.RivalState == Rival.State.Overtaken)
            {
                int rivalStateCount = _scoreBoardSocialInfo.GetRivalStateCount(model.SocialId);
                // The stored count drops by one per collect and each collect pays the reward: with
                // a count of 2, the first collect leaves 1 and the row stays Overtaken, and the
                // next reaches 0 and marks it Collected; a count of 0 goes to -1, so it is marked
                // Collected and the count reset to 0.
                rivalStateCount--;

                _profile.AddGems(_gameConfig.ScoreboardRivalReward, true);
                _toastSystem.ShowRivalReward(_gameConfig.ScoreboardRivalReward, model.BotId, model.SocialId, model.BraggedState, model.Icon);

                if (rivalStateCount <= 0)
                {
                    model.RivalState = Rival.State.Collected;
                    rivalStateCount = 0;
                }

                _scoreBoardSocialInfo.SetRivalState(model.SocialId, model.RivalState);
                _scoreBoardSocialInfo.SetRivalStateCount(model.SocialId, rivalStateCount);
                _leaderBoard.UpdateModel(model);

                // The rate-us check runs only after a reward is paid.
                _rateUsHandler.DoRateUsIfNeeded();
            }
        }

        private Bot[] GenerateBots(GameConfig.BotParamsConfig botParams, Profile profile)
        {
            int botCount = botParams.Names.Length;
            Bot[] bots = new Bot[botCount];

            for (int i = 0; i < botCount; i++)
            {
                // Level is the player level plus the bot's offset, never below its start level:
                // level 10, offset -3 and start 5 give 7.
                int level = MathHelper.Clamp(profile.Level + botParams.Level[i], botParams.StartLevel[i], int.MaxValue);
                // Score is level times the multiplier times the bot factor, never below its start
                // score: 7 times 100 times 2 gives 1400, above a start of 500.
                int score = MathHelper.Clamp(level * botParams.ScoreMultiplier * botParams.Score[i],
                    botParams.StartScore[i], int.MaxValue);
                // Uses the profile's stored bot best when present, else the new score, and never
                // less than the new score; profile.Bots needs an entry for each name index.
                int highScoreEver = MathHelper.Clamp(profile.Bots[i] != null ? profile.Bots[i].HighScoreEver: score, score, int.MaxValue);
                bots[i] = new Bot
                {
                    Id = i + 1,
                    Name = botParams.Names[i],
                    Level = level,
                    Score = score,
                    HighScoreEver = highScoreEver
                };
            }

            return bots;
        }

        /// <summary>
        /// Regenerates bots from the player's progress, rebuilds the rows and then saves the
        /// profile.
        /// </summary>
        public void UpdateBots()
        {
            Bot[] bots = GenerateBots(_gameConfig.BotParams, _profile);
            _scoreBoardHolder.SetBots(bots);
            UpdateModel();

            _userInfoHolder.SaveProfile();
        }

        public void Reset()
        {
            // The player's high score goes back to the configured reset value before the rows are
            // rebuilt.
            _profile.HighScore = _gameConfig.ScoreboardResetValue;

            var botParams = _gameConfig.BotParams;

            // GetBots must not return null here; each bot keeps its name and level, drops to its
            // start score, and keeps the higher of its score and previous best as HighScoreEver.
            List<Bot> bots = _scoreBoardHolder.GetBots().ToList();
            for (int i = 0; i < bots.Count; i++)
            {
                int highScoreEver = bots[i].HighScoreEver;
                if (bots[i].Score > bots[i].HighScoreEver)
                    highScoreEver = bots[i].Score;
                
                bots[i] = new Bot
                {
                    Id = i + 1,
                    Name = bots[i].Name,
                    Level = bots[i].Level,
                    Score = botParams.StartScore[i],
                    HighScoreEver = highScoreEver
                };
            }

            _scoreBoardHolder.SetBots(bots);

            // Rival states are cleared so the next UpdateModel decides Hunt states again from the
            // new scores.
            _scoreBoardSocialInfo.CleanRivals();

            UpdateModel();
            _userInfoHolder.SaveProfile();
        }

        public void SetFbMode(bool b)
        {
            // Sends the string event "FB" or "noFB" to the scoreboard node's state machine.
            _node.StateMachine.SendEvent(new ParamEvent<string>(b ? "FB" : "noFB"));
        }

        public void SetUnlocked(bool unlocked, bool animation)
        {
            // Runs when the state changes, or whenever animation is asked for, even if the state
            // is unchanged.
            if (_unlocked != unlocked || animation)
            {
                List<LeaderBoardModel> models = _leaderBoard.Models;
                for (int i = 0; i < models.Count; i++)
                {
                    LeaderBoardModel model = models[i];
                    model.RivalEnabled = unlocked;
                }

                if (animation)
                {
                    List<VisualIndex> visibleIndexes = _tableView.VisibleIndexes();
                    for (int i = 0; i < visibleIndexes.Count; i++)
                    {
                        VisualIndex index = visibleIndexes[i];
                        LeaderBoardModel model = models[index.Index.Row];
                        // Staggers the rival animation by 0.5 per visible position, so the third
                        // visible row gets 1.0; rows are matched to models by the visible index's
                        // row.
                        model.ShowRivalAnimationDelay = 0.5f * i;
                    }
                }

                // The stored flag is updated only after the rows are invalidated.
                _leaderBoard.Invalidate();
                _unlocked = unlocked;
            }
        }

        private void ScrollToItem(int index)
        {
            List<LeaderBoardModel> models = _leaderBoard.Models;

            // Assumes rows of equal height; UpdateModel always adds the player row, so the count
            // is at least 1. With content 1000 high and 10 rows each row is 100, and a 450-high
            // view fits 4.
            int itemHeight = _tableView.ContentSize.Height / models.Count;
            float halfItemHeight = index > 0 ? itemHeight * 0.5f : 0.0f;
            int visibleItemCount = (int)(_tableView.BoundingRect.Height / itemHeight);
            int remainingCount = models.Count - index;
            // Near the end the target moves up so the view stays full: index 3 leaves 7 rows and
            // scrolls to 250, half a row above; index 8 leaves 2, so it becomes 6 with no half-row
            // shift and scrolls to 600.
            if (remainingCount < visibleItemCount)
            {
                index -= (visibleItemCount - remainingCount);
                halfItemHeight = 0;
            }

            _tableView.ContentOffset = new Vector2D(0, (itemHeight * index - halfItemHeight));
        }

        /// <summary>
        /// Needs an active onboarding node; the lowest overtaken row is chosen, or row 0 when none
        /// is overtaken.
        /// </summary>
        public void ScrollToRival()
        {
            Node arrow = _lobbyStage.Onboarding.Node.FindById<Node>("movePos");
            MaskModelNode scrollMask = _lobbyStage.Onboarding.Node.FindById<MaskModelNode>("moved_mask");
            var scrollHeight = _tableView.BoundingRect.Height;
            var scrollOffset = scrollHeight;
            var models = _leaderBoard.Models;
            var rivalIndex = 0;
            for (int i = models.Count - 1;i >= 0; i--)
            {
                var model = models[i];
                if (model.RivalState == Rival.State.Overtaken)
                {
                    rivalIndex = i;
                    break;
                }
            }

            var itemHeight = _tableView.ContentSize.Height / models.Count;
            var remainingCount = models.Count - rivalIndex - 1;
            // Places the rival row at the bottom of the view: content 1000, view 450, 10 rows of
            // 100 and rival index 6 leave 3 rows below, giving an offset of 250.
            var contentOffset = _tableView.ContentSize.Height - _tableView.BoundingRect.Height - remainingCount * itemHeight;
            // Near the top the offset cannot go negative, so the leftover moves the markers
            // instead: rival index 1 gives -250, so the offset becomes 0 and the marker base 200.
            if (contentOffset < 0)
            {
                scrollOffset += contentOffset;
                contentOffset = 0;
            }

            SetOriginalPositions(arrow.TransformModel.Position, scrollMask.MaskModel.Position);

            if (!_originalMaskPosition.HasValue || !_originalArrowPosition.HasValue)
                return;
            // The mask and arrow move from their first recorded positions down to the rival row's
            // top, which is the marker base less one row height.
            scrollMask.MaskModel.Position = _originalMaskPosition.Value + new Vector2D(0, scrollOffset - itemHeight);
            arrow.TransformModel.Position = _originalArrowPosition.Value + new Vector2D(0, scrollOffset - itemHeight);

            _tableView.ContentOffset = new Vector2D(0, contentOffset);
        }

        /// <summary>
        /// Only the first values are kept, so the base positions come from before any move.
        /// </summary>
        private void SetOriginalPositions(Vector2D originalArrowPosition, Vector2D originalMaskPosition)
        {
            if (!_originalArrowPosition.HasValue)
                _originalArrowPosition = originalArrowPosition;
            if(!_originalMaskPosition.HasValue)
                _originalMaskPosition = originalMaskPosition;
        }
    }
}
