/*
 * Shows a contest panel of up to three player slots and a crown, loaded from one scene whose state
 * machines drive every visual change. UpdateContestView reads the latest opponents response and
 * narrows it to the local player plus two neighbours by place. SortHolders then matches those
 * users to slots, removes users who are gone, fills new slots with avatars and updates place text.
 * It also picks transition state names from each user's rank within the old and new place lists.
 * The shown users, the last response and whether it had a first-place user persist between calls,
 * so the host must call UpdateContestView repeatedly and forward Update, Draw, SendEvent and
 * Dispose to the scene.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common.Contests;
using BelviRen.Downloading.Icons;
using BelviRen.Menu;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Social.Services;
using Size = Pulse.Size;

namespace BelviRen.Common.Play.Hud
{
    class ContestPanel : IDisposable
    {
        /// <summary>
        /// Number of player slots in the scene, named player0 to player2; this also caps how many
        /// users the panel can show.
        /// </summary>
        const int UserCount = 3;
        const int KingPlace = 1;
        const int DefaultSize = 82;
        const int RetryCount = 3;

        const string UserHolderPattern = "player{0}";
        const string DefaultStatePattern = "default_{0}";

        readonly IUserInfoHolder _userInfoHolder;
        readonly IDownloadTaskCreator _downloadTaskCreator;
        readonly IContestsInfoHolder _contestsInfoHolder;
        readonly MenuNodesFactory _menuFactory;
        readonly IUserAvatarProvider _userAvatarProvider;
        readonly Node _crown;
        readonly Node _sceneNode;
        /// <summary>
        /// Slot name to its cached child nodes, filled once in the constructor for every slot index
        /// below UserCount.
        /// </summary>
        readonly Dictionary<string, PlayerNodesHolder> _playerMap;
        readonly Node _stateMachineHolder;
        /// <summary>
        /// Users currently shown, each bound to one slot by HolderName; a slot is free when no
        /// entry names it.
        /// </summary>
        readonly List<ContestPanelUserInfo> _currentPanelUsersInfo;
        /// <summary>
        /// Compared by reference, so the same response object is processed once, while a new object
        /// with equal data is processed again.
        /// </summary>
        OpponentsAndPrize _previousResponse;
        /// <summary>
        /// Whether the last sorted list had a user at KingPlace; GetCrownStateName compares it with
        /// the current list to choose the crown transition.
        /// </summary>
        bool _isPreviousResponseHasKingPlayer;

        public ContestPanel(IContentManager contentManager, IContestsInfoHolder contestsInfoHolder, MenuNodesFactory menuFactory, IUserAvatarProvider userAvatarProvider, IUserInfoHolder userInfoHolder, IDownloadTaskCreator downloadTaskCreator)
        {
            _sceneNode = contentManager.Load<Node>("avatars.scene");
            _stateMachineHolder = _sceneNode.FindById<Node>("btn_show");
            _sceneNode.Initialize();

            _contestsInfoHolder = contestsInfoHolder;
            _menuFactory = menuFactory;
            _userAvatarProvider = userAvatarProvider;
            _userInfoHolder = userInfoHolder;
            _downloadTaskCreator = downloadTaskCreator;

            _playerMap = new Dictionary<string, PlayerNodesHolder>();
            for (var i = 0; i < UserCount; i++)
            {
                var parrentNodeName = string.Format(UserHolderPattern, i);
                _playerMap.Add(parrentNodeName, new PlayerNodesHolder(parrentNodeName, _sceneNode));
            }
                
            _crown = _sceneNode.FindById("crown");
            _currentPanelUsersInfo = new List<ContestPanelUserInfo>(UserCount);
        }

        public void SendEvent(AbstractTouchEvent touch)
        {
            _sceneNode.SendEvent(touch);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _sceneNode.Draw(time, batcher);
        }

        public void Update(GameTime time)
        {
            _sceneNode.Update(time);
        }

        public void Dispose()
        {
            _sceneNode.Dispose();
        }

        public void UpdateContestView()
        {
            var response = _contestsInfoHolder.OpponentsAndPrize;
            // A response is remembered even when its opponent list is empty, so that response is
            // skipped on later calls and the panel keeps its last state.
            if (response != null && response != _previousResponse)
            {
                _previousResponse = response;

                var currentOpponents = response.Opponents;
                if (currentOpponents != null && currentOpponents.Any())
                {
                    var response2SortFor = GetActualUserList(currentOpponents);

                    // если состояние спрятанное, то задаем дефолтное состояние 
                    // (если спрятана, то такое бывает только если мы до этого были в бою, а потом вышли из боя)
                    if (!_currentPanelUsersInfo.Any())
                    {
                        // When no users are shown, the root is returned to its default state
                        // before any slot receives its default_N state.
                        SwitchToState("default");
                    }

                    SortHolders(response2SortFor);
                }
            }
        }

        bool IsSocialMode
        {
            get { return _userInfoHolder.IsSocialMode; }
        }

        string PlayerId
        {
            get { return UserInfoHolder.UserId; }
        }

        void SwitchToState(string state, Node anyNode = null)
        {
            // With no node given, events go to the btn_show node; nodes without a state machine
            // silently ignore the event.
            var node = anyNode ?? _stateMachineHolder;
            if (node.StateMachine != null)
            {
                node.StateMachine.SendEvent(new ParamEvent<string>(state));
            }
        }

        void SortHolders(List<ContestUser> response)
        {
            // Old places are captured before absent users are removed, so old ranks are counted
            // among everyone shown last time, including users about to leave.
            var oldPlaces = new List<int>(_currentPanelUsersInfo.Select(u => u.Place));
            var newPlaces = new List<int>(response.Select(u => u.Place));

            // убираем отсутствующих пользователей
            RemoveAbsentPlayers(response);

            var wasUpdated = false;
            
            var isPrevForceAnimateCrown = false;
            foreach (var responseUser in response)
            {
                // ищем текущего пользователя среди уже отображаемых
                // если такого пользователя нет, создаем его и выводим если есть место
                var panelUserInfo = _currentPanelUsersInfo.FirstOrDefault(u => u.UserId == responseUser.UserId && u.SocialId == responseUser.SocialId) ??
                                    AddNewPlayerToPanel(responseUser, newPlaces);

                // если пользователя не нашли
                if (panelUserInfo == null)
                {
                    continue;
                }

                // выводим место в спрайт со счетом
                SetText(panelUserInfo.HolderName, responseUser.Place);

                // если место изменилось
                if (panelUserInfo.Place != responseUser.Place)
                {
                    wasUpdated = true;
                    // Ranks are 1-based positions within each list. For example, a user who moves
                    // from place 6 among old places [4,5,6] to place 4 among new places [4,5,6]
                    // goes from rank 3 to rank 1, which sends state "3-1" to that slot.
                    var oldRelativePlace = GetRelativePlace(oldPlaces, panelUserInfo.Place);
                    var newRelativePlace = GetRelativePlace(newPlaces, responseUser.Place);
                    panelUserInfo.Place = responseUser.Place;

                    // если новое относительное место не отличается от старого, не меняем стейт спрайта
                    if (newRelativePlace != oldRelativePlace)
                    {
                        var stateName = string.Format("{0}-{1}", oldRelativePlace, newRelativePlace);
                        SwitchToState(stateName, _playerMap[panelUserInfo.HolderName].Player);

                        // The crown animates only when a user moves into first place and the
                        // previous list also had a first-place user. A first-place user appearing
                        // fresh gets "show" instead.
                        if (responseUser.Place == KingPlace && _isPreviousResponseHasKingPlayer)
                        {
                            isPrevForceAnimateCrown = true;
                        }
                    }
                }
            }

            var isCurHasKingPlayer = response.Any(u => u.Place == KingPlace);
            
            // The crown state is chosen before _isPreviousResponseHasKingPlayer is overwritten,
            // because GetCrownStateName reads the old value.
            var crownStateName = isPrevForceAnimateCrown ? "animate" : GetCrownStateName(isCurHasKingPlayer);
            _isPreviousResponseHasKingPlayer = isCurHasKingPlayer;
            SwitchToState(crownStateName, _crown);

            if (wasUpdated)
            {
                // даём индикатор, что нужно поднять ContestPanel выше, чем другие хадовые элементы
                SwitchToState("long");
            }
        }

        string GetCrownStateName(bool isCurrentResponseHasKingPlayer)
        {
            // Current and previous both have a first-place user gives "def", only current gives
            // "show", only previous gives "hide", and neither gives "empty".
            return isCurrentResponseHasKingPlayer && _isPreviousResponseHasKingPlayer ? "def" :
                isCurrentResponseHasKingPlayer && !_isPreviousResponseHasKingPlayer ? "show" :
                !isCurrentResponseHasKingPlayer && _isPreviousResponseHasKingPlayer ? "hide" : "empty";
        }

        /// <summary>
        /// A newly added user's Place is already set to the response place, so SortHolders sees no
        /// change and sends no transition for that user; the slot gets default_N from its rank
        /// instead.
        /// </summary>
        ContestPanelUserInfo AddNewPlayerToPanel(ContestUser responseUser, List<int> currentUserInfoPlaces)
        {
            var vacantHolderName = GetVacantHolder();
            if (vacantHolderName != null)
            {
                var panelUserInfo = CreateUserInfo(responseUser, vacantHolderName);

                // задаём картинку
                SetPlayerIcon(vacantHolderName, panelUserInfo);

                // задаём стейт "ты" или "друг"
                ChangeAvatarControllerState(panelUserInfo, vacantHolderName);

                // задаем дефолтное состянеие, с учетом относительного места пользователя
                var relativePlace = GetRelativePlace(currentUserInfoPlaces, responseUser.Place);

                var defaultStateName = string.Format(DefaultStatePattern, relativePlace);
                SwitchToState(defaultStateName, _playerMap[vacantHolderName].Player);

                _currentPanelUsersInfo.Add(panelUserInfo);
                return panelUserInfo;
            }

            return null;
        }

        List<ContestUser> GetActualUserList(List<ContestUser> currentOpponents)
        {
            var minPlace = currentOpponents.Min(u => u.Place);
            var maxPlace = currentOpponents.Max(u => u.Place);

            // если приходит оппонент с максимальным или минимальным местом,
            // выбираем его и идущих за ним
            // а если оппонент в середине (или не приходит оппонент, что будет скоро происходить,
            // то выбираем предыдущий и следующий место)
            
            var currentUser = currentOpponents.FirstOrDefault(u => u.UserId == PlayerId);

            var retVal = new List<ContestUser>();
            // Narrowing only happens when the local player is in the list and there are at least
            // three opponents. Otherwise every opponent is returned, and users beyond three find
            // no free slot.
            if (currentUser != null && currentOpponents.Count >= UserCount)
            {
                retVal.Add(currentUser);

                int[] placesForGet;
                if (currentUser.Place == minPlace)
                {
                    // At the lowest place, the two places after it are taken. For example, the
                    // player at place 1 with places 1 to 10 gives places 2 and 3.
                    placesForGet = new[] { minPlace + 1, minPlace + 2 };
                }
                else if (currentUser.Place == maxPlace)
                {
                    placesForGet = new[] { maxPlace - 1, maxPlace - 2 };
                }
                else
                {
                    // A middle player takes the places directly before and after. GetUsersByPlace
                    // returns every opponent at those places, so gaps or shared places can give
                    // fewer or more than two neighbours.
                    placesForGet = new[] { currentUser.Place - 1, currentUser.Place + 1};
                }

                retVal.AddRange(GetUsersByPlace(currentOpponents, placesForGet));
            }
            else
            {
                retVal.AddRange(currentOpponents);
            }

            return retVal;
        }

        IEnumerable<ContestUser> GetUsersByPlace(List<ContestUser> sourceList, params int[] places)
        {
            // Filters the source list by membership in places and keeps source order; a null array
            // gives an empty sequence.
            return places != null ? sourceList.Where(u => places.Contains(u.Place)).ToList() : Enumerable.Empty<ContestUser>();
        }

        void ChangeAvatarControllerState(ContestPanelUserInfo panelUserInfo, string holderName)
        {
            var controllerNode = _playerMap[holderName].AvatarStateControllerNode;
            // The slot's avatar controller shows the "user" look for the local player and "friend"
            // for everyone else.
            var state = panelUserInfo.UserId == PlayerId ? "user" : "friend";
            SwitchToState(state, controllerNode);
        }

        ContestPanelUserInfo CreateUserInfo(ContestUser responseUser, string holderName)
        {
            return new ContestPanelUserInfo
            {
                UserId = responseUser.UserId,
                SocialId = responseUser.SocialId,
                AvatarId = responseUser.AvatarId,
                HolderName = holderName,
                Place = responseUser.Place
            };
        }

        void RemoveAbsentPlayers(List<ContestUser> response)
        {
            var newList = new List<ContestPanelUserInfo>();
            foreach (var user in _currentPanelUsersInfo)
            {
                // A user stays only if the response still has the same UserId and SocialId pair;
                // otherwise the slot is switched to "empty" and becomes free.
                if (response.Any(r => r.UserId == user.UserId && r.SocialId == user.SocialId))
                {
                    newList.Add(user);
                }
                else
                {
                    SwitchToState("empty", _playerMap[user.HolderName].Player);
                }
            }

            // The list is rebuilt in place rather than replaced, so the readonly field keeps
            // pointing at the same list.
            _currentPanelUsersInfo.Clear();
            _currentPanelUsersInfo.AddRange(newList);
        }

        void SetText(string parentNodeName, int value)
        {
            _playerMap[parentNodeName].PlaceText.Text = value.ToString(CultureInfo.CurrentCulture);
        }

        string GetVacantHolder()
        {
            // Scans slots in index order and returns the first one not named by any shown user, or
            // null when all slots are used.
            for (var i = 0; i < UserCount; i++)
            {
                var name = string.Format(UserHolderPattern, i);
                if (_currentPanelUsersInfo.All(u => u.HolderName != name))
                {
                    return name;
                }
            }

            return null;
        }

        void SetPlayerIcon(string parentNodeName, ContestPanelUserInfo panelUserInfo)
        {
            var node = _menuFactory.CreateFriendAvatarNode();
            var iconNodeHolder = _playerMap[parentNodeName].Avatar;
            var avatarHelper = new AvatarHelper(iconNodeHolder, node);

            var iconSize = new Size(DefaultSize, DefaultSize);

            var userId = panelUserInfo.UserId;
            // Outside social mode the local player only gets the MaleMe state and no texture is
            // loaded.
            if (!IsSocialMode && userId == PlayerId)
            {
                // для себя явно задаём стейт, потому что в ином случае он берётся из Social
                avatarHelper.SetState(AvatarHelper.State.MaleMe);
                return;
            }

            // The bot avatar is set first as a fallback, so a slot shows something while a social
            // texture is missing or still downloading.
            avatarHelper.SetBotAvatarByUserId(panelUserInfo.UserId);
            
            // если айдишник не нулл, пытаемся подгрузить текстуру
            if (!string.IsNullOrEmpty(panelUserInfo.SocialId))
            {
                var avatarId = panelUserInfo.AvatarId;
                if (userId == PlayerId)
                {
                    // For the local player, the avatar id comes from the current profile instead
                    // of the contest response.
                    avatarId = _userInfoHolder.Profile.AvatarId;
                }
                var task = _userAvatarProvider.TryGetIcon(panelUserInfo.SocialId, avatarId, iconSize);
                if (task != null)
                {
                    avatarHelper.SetTexture(task);
                }
                else
                {
                    if (userId == PlayerId)
                    {
                        avatarHelper.SetState(AvatarHelper.State.MaleMe);
                    }

                    // если текстуры в кэше нет, ждём, когда загрузится
                    Task.Factory.StartNew(async () =>
                    {
                        var downloadTask = _downloadTaskCreator.GetAvatarBySocialIdTask(panelUserInfo.SocialId, panelUserInfo.AvatarId, iconSize, AvatarType.ContestsAvatar);

                        // The same download task is awaited up to RetryCount times, and the loop
                        // stops at the first non-null texture.
                        for (var i = 0; i < RetryCount; i++)
                        {
                            var loadedTexture = await _userAvatarProvider.GetIcon(downloadTask);
                            if (!avatarHelper.IsDisposed && loadedTexture != null)
                            {
                                avatarHelper.SetTexture(loadedTexture);
                                break;
                            }
                        }
                    });
                }
            }
        }

        int GetRelativePlace(List<int> places, int place)
        {
            // Counts places less than or equal to the given one, giving a 1-based rank. For
            // example, places [4,5,6] with place 5 gives 2, and shared places such as [3,3,5] with
            // place 3 give 2 for both users.
            return places.Count(x => x <= place);
        }

        /// <summary>
        /// Record of a user shown in a slot. Place is updated as responses arrive, so the next sort
        /// can detect a move.
        /// </summary>
        class ContestPanelUserInfo
        {
            public string UserId { get; set; }

            public string SocialId { get; set; }

            public string AvatarId { get; set; }

            public string HolderName { get; set; }

            public int Place { get; set; }

        }

        /// <summary>
        /// Looks up the slot node by key and its score, avatar_ph and avatar children once, so
        /// later updates avoid repeated searches.
        /// </summary>
        class PlayerNodesHolder
        {
            public PlayerNodesHolder(string key, Node parent)
            {
                Player = parent.FindById(key);
                PlaceText = Player.FindById<TextRendererNode>("score");
                Avatar = Player.FindById("avatar_ph");
                AvatarStateControllerNode = Player.FindById("avatar");
            }

            public Node Player { get; private set; }

            public Node Avatar { get; private set; }

            public Node AvatarStateControllerNode { get; set; }

            public TextRendererNode PlaceText { get; private set; }
        }
    }
}
