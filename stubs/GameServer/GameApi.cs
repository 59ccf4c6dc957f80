// Stand-in for the game's server API: the services under NetworkConfig's addresses (authorization,
// game, gift, inapp, payment, push, contests, the client events) and the crash upload, as 006's
// services and the game call them. Each reply is made from the requests; all is kept in memory. The
// game configuration and the client properties come from the data file (gameserver.json).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using BelviRen.Network;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Network.Api.Payment.Dto;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviRen.Server
{
    public class GameApi
    {
        private const string CrashUpload = "crashes/upload";
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// A user of the game: its sign-in key, its messenger user and the state it saved.
        /// </summary>
        private class Player
        {
            public long Id;
            public string Key = Guid.NewGuid().ToString("N");
            public string SocialId;
            public StateInfo State = new StateInfo { User = new User() };

            /// <summary>
            /// The saved user, with the ids that the server gave it.
            /// </summary>
            public User User
            {
                get
                {
                    State.User.UserId = Id.ToString();
                    State.User.SocialId = SocialId;
                    return State.User;
                }
            }
        }

        /// <summary>
        /// A gift, or an ask for one (Ask), from Sender to Receiver (social ids); a social gift has
        /// no receiver until its token is collected.
        /// </summary>
        private class SentGift : Gift
        {
            [JsonIgnore]
            public bool Ask;

            [JsonIgnore]
            public string Token;
        }

        private class Call
        {
            public JObject Body;
            public Player Player;

            public T Read<T>()
            {
                return Body.ToObject<T>();
            }
        }

        /// <summary>
        /// An error reply; the name (E_...) is what the client maps to its exception.
        /// </summary>
        private class ApiError : Exception
        {
            public ApiError(string name)
                : base(name)
            {
            }
        }

        private readonly List<ClientConfigProperty> _clientConfigProperties;
        private readonly List<GameConfig> _gameConfigs;

        /// <summary>
        /// Routes by "{service}/{method}", the end of the path, so any stage before it is served.
        /// Those in _userRoutes act for the user of the request's session.
        /// </summary>
        private readonly Dictionary<string, Func<Call, object>> _openRoutes;
        private readonly Dictionary<string, Func<Call, object>> _userRoutes;

        private readonly List<Player> _players = new List<Player>();
        private readonly Dictionary<string, Player> _devices = new Dictionary<string, Player>();
        private readonly Dictionary<string, Player> _sessions = new Dictionary<string, Player>();
        private readonly List<SentGift> _gifts = new List<SentGift>();
        private readonly Dictionary<long, PurchaseTransaction> _transactions = new Dictionary<long, PurchaseTransaction>();
        private long _lastGiftId;
        private long _lastTransactionId;

        /// <summary>
        /// The scoreboard and the contest run a week from Monday 00:00 UTC; the week before's
        /// ranking stays until each user has collected it.
        /// </summary>
        private DateTime _periodStart;
        private List<BasicUser> _previousRanking;
        private readonly HashSet<Player> _collected = new HashSet<Player>();
        private long _contestId = 1;
        private readonly List<string> _machines = new List<string>();
        private readonly Dictionary<long, Dictionary<Player, long>> _contestPoints = new Dictionary<long, Dictionary<Player, long>>();
        private readonly HashSet<string> _rewarded = new HashSet<string>();

        /// <summary>
        /// The time by which the server's clock is ahead of this machine's.
        /// </summary>
        public TimeSpan Passed;

        private DateTime Now
        {
            get { return DateTime.UtcNow + Passed; }
        }

        public GameApi(string data)
        {
            _periodStart = WeekStart();
            var json = JObject.Parse(data);
            _clientConfigProperties = json["clientConfigProperties"].ToObject<List<ClientConfigProperty>>();
            _gameConfigs = ((JObject)json["gameConfigs"]).Properties()
                .Select(p => new GameConfig { ConfigKey = p.Name, Config = p.Value.ToString(Formatting.None) }).ToList();

            _openRoutes = new Dictionary<string, Func<Call, object>>
            {
                { "authorization/authorize", c => Authorize(c.Read<AuthorizeRequest>()) },
                { "authorization/createTestSession", c => CreateTestSession(c.Read<CreateTestSessionRequest>()) },
                { "authorization/getSpecialClientConfigProperties", c => new ClientConfigResponse { Properties = _clientConfigProperties } },
                { "authorization/trackInstallSource", c => Print("install source", c.Body["installationParams"]) },
                { "game/getGameConfig", c => GetGameConfig(c.Read<GetGameConfigRequest>()) },
                { "specificevents/trackEvents", c => Print("events", c.Body["events"]) },
                { "genericevents/event/json", c => Print("events " + c.Body["table"], c.Body["rows"]) },
            };
            _userRoutes = new Dictionary<string, Func<Call, object>>
            {
                { "authorization/updateSocialAuthorization", c => TieSocialUser(c.Player, c.Read<UpdateSocialAuthorizationRequest>()) },
                { "game/getState", c => StateOf(c.Player) },
                { "game/updateState", c => UpdateState(c.Player, c.Read<StateRequest>()) },
                { "game/getScoreboard", c => GetScoreboard(c.Player, c.Read<BaseRequest>().Session) },
                { "game/collectScoreboard", c => CollectScoreboard(c.Player) },
                { "gift/sendGift", c => SendGifts(c.Player, c.Read<GiftSendRequest>().Type, c.Read<GiftSendRequest>().ReceiverSocialIds, false) },
                { "gift/askForGifts", c => SendGifts(c.Player, null, c.Read<GiftAskRequest>().AskingSocialIds, true) },
                { "gift/createSocialGift", c => CreateSocialGift(c.Player, c.Read<SocialGiftCreateRequest>()) },
                { "gift/listGifts", c => ListGifts(c.Player) },
                { "gift/collectGiftsById", c => RemoveGiftsById(c, g => !g.Ask && g.Receiver == c.Player.SocialId) },
                { "gift/cancelGiftById", c => RemoveGiftsById(c, g => g.Sender == c.Player.SocialId || g.Receiver == c.Player.SocialId) },
                { "gift/collectSocialGiftByToken", c => RemoveGifts(c.Player, g => g.Token != null && g.Token == c.Read<SocialGiftCollectRequest>().Token && g.Sender != c.Player.SocialId) },
                { "gift/cancelAskForGifts", c => RemoveGifts(c.Player, g => g.Ask && IsAskBetween(g, c.Player.SocialId, c.Read<GiftAskRequest>().AskingSocialIds)) },
                { "gift/listCompensations", c => new CompensationListResponse { Gifts = new List<CompensationGift>() } },
                { "gift/collectCompensationGiftById", c => c.Player.User },
                { "inapp/listInApps", c => new InAppMessageResponse { List = new List<InAppMessage>() } },
                { "inapp/updateUserLastSeenInApp", c => null },
                { "payment/listPaymentPages", c => new PaymentPageResponse { PaymentPages = new List<PaymentPage>() } },
                { "payment/listPersonalOffers", c => new PersonalOfferResponse { PersonalOffers = new List<PersonalOffer>() } },
                { "payment/trackPersonalOffer", c => new PersonalOfferResponse { PersonalOffers = new List<PersonalOffer>() } },
                { "payment/startPurchase", c => StartPurchase() },
                { "payment/finishPurchase", c => FinishPurchase(c.Read<FinishPurchaseRequest>()) },
                { "payment/cancelPurchase", c => CancelPurchase(c.Read<CancelPurchaseRequest>()) },
                { "push/registerForPushNotifications", c => Print("push registration of user " + c.Player.Id, c.Body["deviceToken"]) },
                { "contests/getRunningContests", c => new DetailedContestInfoCollection { Items = new List<DetailedContestInfo> { RunningContest() } } },
                { "contests/getRunningContestByMachine", c => GetRunningContestByMachine(c.Read<GetRunningContestsByMachine>().MachineId) },
                { "contests/getContestsSchedule", c => GetContestsSchedule() },
                { "contests/collectPoints", c => new CollectPointsResponse { Updated = AddPoints(c.Player, c.Read<CollectPoints>()) } },
                { "contests/collectPointsAndGetOpponents", c => CollectPointsAndGetOpponents(c.Player, c.Read<CollectPointsAndGetOpponentsRequest>()) },
                { "contests/getOpponents", c => GetOpponents(c.Player, c.Read<GetOpponentsRequest>().ContestId, c.Read<GetOpponentsRequest>().Range) },
                { "contests/getContestWinners", c => GetContestWinners(c.Read<GetContestWinnersRequest>().ContestId) },
                { "contests/getContestResult", c => new GetContestResultResponse { UserContestHistory = CollectContestResult(c.Player, c.Read<GetContestResult>().ContestId), User = c.Player.User } },
                { "contests/getContestResultAndWinners", c => GetContestResultAndWinners(c.Player, c.Read<GetContestWinnersRequest>().ContestId) },
                { "contests/getContestHistory", c => GetContestHistory(c.Player) },
            };
        }

        /// <summary>
        /// The reply body for a request to path: the route's data in a StandardResponse, or its
        /// error. A crash upload is answered by the bare string that the client reads.
        /// </summary>
        public string Answer(string path, string body)
        {
            var call = new Call { Body = body.StartsWith("{") ? JObject.Parse(body) : null };
            if (path.EndsWith("/" + CrashUpload))
            {
                Console.WriteLine("crash upload " + path + ":" + Environment.NewLine + body);
                return JsonConvert.SerializeObject(null);
            }
            try
            {
                var route = RouteOf(_openRoutes, path);
                if (route == null)
                {
                    route = RouteOf(_userRoutes, path) ?? throw new ApiError("E_UNKNOWN_METHOD");
                    call.Player = PlayerOfSession(call.Body == null ? null : (string)call.Body["session"]);
                }
                return JsonConvert.SerializeObject(new { data = route(call) });
            }
            catch (ApiError e)
            {
                return JsonConvert.SerializeObject(new { error = new { code = 1, message = e.Message } });
            }
        }

        private static Func<Call, object> RouteOf(Dictionary<string, Func<Call, object>> routes, string path)
        {
            return routes.FirstOrDefault(r => path.EndsWith("/" + r.Key)).Value;
        }

        private Player PlayerOfSession(string session)
        {
            Player player;
            if (session == null || !_sessions.TryGetValue(session, out player))
            {
                throw new ApiError("E_SESSION_EXPIRED");
            }
            return player;
        }

        private static object Print(string what, JToken value)
        {
            Console.WriteLine(what + ": " + (value == null ? "" : value.ToString(Formatting.None)));
            return null;
        }

        #region Authorization

        /// <summary>
        /// Signs in the user of the key, else the one tied to the messenger's user, else the
        /// device's own (made on its first sign-in); the device then stands for that user.
        /// </summary>
        private AuthorizationInfo Authorize(AuthorizeRequest request)
        {
            var known = _players.Count;
            var social = request.SocialInfo == null ? null : SocialIdOf(request.SocialInfo);
            Player player;
            if (request.Key != null)
            {
                player = _players.FirstOrDefault(p => p.Key == request.Key) ?? throw new ApiError("E_AUTHORIZATION_KEY_NOT_FOUND");
            }
            else
            {
                player = _players.FirstOrDefault(p => social != null && p.SocialId == social) ?? PlayerOfDevice(request.DeviceInfo);
            }
            _devices[DeviceIdOf(request.DeviceInfo)] = player;
            if (player.SocialId == null)
            {
                player.SocialId = social;
            }
            return new AuthorizationInfo
            {
                AuthId = player.Id,
                AuthorizationType = social == null ? "SA" : request.SocialInfo.SocialNetwork,
                AuthorizationKey = player.Key,
                Session = NewSession(player),
                FirstAuth = _players.Count > known,
                ClientConfigProperties = _clientConfigProperties,
                NewUser = player.User
            };
        }

        private CreateTestSessionResponse CreateTestSession(CreateTestSessionRequest request)
        {
            var player = _players.FirstOrDefault(p => p.Id == request.UserId) ?? PlayerOfDevice(request.DeviceAuthorizationInfo);
            return new CreateTestSessionResponse { Session = NewSession(player) };
        }

        private object TieSocialUser(Player player, UpdateSocialAuthorizationRequest request)
        {
            var social = SocialIdOf(request.SocialInfo);
            if (_players.Any(p => p != player && p.SocialId == social))
            {
                throw new ApiError("E_DIFFERENT_SOCIAL_ID");
            }
            player.SocialId = social;
            return null;
        }

        /// <summary>
        /// The messenger's user id. There is no messenger to ask here, so its token stands for
        /// its user.
        /// </summary>
        private static string SocialIdOf(SocialAuthorizationInfo info)
        {
            if (info == null || string.IsNullOrEmpty(info.SocialToken))
            {
                throw new ApiError("E_SOCIAL_AUTHENTICATION_FAILED");
            }
            return info.SocialToken;
        }

        private static string DeviceIdOf(DeviceInfo device)
        {
            return device == null ? "" : device.UniqueDeviceId ?? "";
        }

        private Player PlayerOfDevice(DeviceInfo device)
        {
            Player player;
            if (!_devices.TryGetValue(DeviceIdOf(device), out player))
            {
                player = new Player { Id = _players.Count + 1 };
                _players.Add(player);
                _devices[DeviceIdOf(device)] = player;
            }
            return player;
        }

        private string NewSession(Player player)
        {
            var session = Guid.NewGuid().ToString("N");
            _sessions[session] = player;
            return session;
        }

        #endregion

        #region Game

        private StateInfo UpdateState(Player player, StateRequest request)
        {
            player.State = new StateInfo { DeviceUid = request.DeviceUid, Data = request.Data, Reward = request.Reward, User = request.User ?? new User() };
            return StateOf(player);
        }

        private static StateInfo StateOf(Player player)
        {
            return new StateInfo { DeviceUid = player.State.DeviceUid, Data = player.State.Data, Reward = player.State.Reward, User = player.User };
        }

        /// <summary>
        /// The configs asked for whose content differs from the copy the client has (by md5).
        /// </summary>
        private GetGameConfigResponse GetGameConfig(GetGameConfigRequest request)
        {
            var asked = request.Config ?? new List<GameConfigDto>();
            return new GetGameConfigResponse
            {
                Configs = _gameConfigs.Where(c => asked.Any(a => a.ConfigKey == c.ConfigKey && !string.Equals(a.Md5, Md5(c.Config), StringComparison.OrdinalIgnoreCase))).ToList(),
                Session = request.Session
            };
        }

        private static string Md5(string text)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text)));
        }

        /// <summary>
        /// The other users' scores, highest first, and the last week's ranking until collected.
        /// </summary>
        private GetScoreBoardResponse GetScoreboard(Player player, string session)
        {
            NextPeriod();
            var userId = player.Id.ToString();
            return new GetScoreBoardResponse
            {
                Session = session,
                Friends = Ranking().Where(u => u.UserId != userId).ToList(),
                PreviousScoreboard = _previousRanking == null || _collected.Contains(player) ? null : new PreviousScoreboard { Friends = _previousRanking.Where(u => u.UserId != userId).ToList() },
                LastResetTime = Millis(_periodStart),
                NextResetTime = Millis(_periodStart.AddDays(7)),
                CurrentTime = Millis(Now)
            };
        }

        private object CollectScoreboard(Player player)
        {
            NextPeriod();
            if (_previousRanking == null || !_collected.Add(player))
            {
                throw new ApiError("E_SCOREBOARD_ALREADY_COLLECTED");
            }
            return null;
        }

        private List<User> Ranking()
        {
            return _players.Select(p => p.User).Where(u => u.Score != null).OrderByDescending(u => u.Score).ToList();
        }

        /// <summary>
        /// Once a new week has begun, the ranking so far becomes the last week's and a new
        /// contest runs.
        /// </summary>
        private void NextPeriod()
        {
            var start = WeekStart();
            if (start != _periodStart)
            {
                _periodStart = start;
                _previousRanking = Ranking().Select(u => new BasicUser { Name = u.Name, UserId = u.UserId, SocialId = u.SocialId, Score = u.Score }).ToList();
                _collected.Clear();
                _contestId++;
            }
        }

        private DateTime WeekStart()
        {
            var today = Now.Date;
            return today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        }

        private static long Millis(DateTime time)
        {
            return (long)(time - UnixEpoch).TotalMilliseconds;
        }

        #endregion

        #region Gift

        private object SendGifts(Player sender, string type, List<string> receivers, bool ask)
        {
            foreach (var receiver in receivers ?? new List<string>())
            {
                _gifts.Add(NewGift(sender, type, receiver, ask));
            }
            return null;
        }

        private GiftCreateResponse CreateSocialGift(Player sender, SocialGiftCreateRequest request)
        {
            var gift = NewGift(sender, request.GiftType, null, false);
            gift.Token = Guid.NewGuid().ToString("N");
            _gifts.Add(gift);
            return new GiftCreateResponse { Token = gift.Token };
        }

        private SentGift NewGift(Player sender, string type, string receiver, bool ask)
        {
            return new SentGift
            {
                Id = ++_lastGiftId,
                Ask = ask,
                GiftType = type,
                Sender = sender.SocialId,
                SenderName = sender.User.Name,
                Receiver = receiver,
                Value = 1,
                CollectsRemain = 1,
                Expired = false,
                SentDateTimeInUserTimeZone = Now.ToString("s")
            };
        }

        /// <summary>
        /// The gifts to the user, who asks the user for one, whom the user asked and sent to.
        /// </summary>
        private GiftListResponse ListGifts(Player player)
        {
            var me = player.SocialId;
            var toMe = _gifts.Where(g => me != null && g.Receiver == me).ToList();
            var fromMe = _gifts.Where(g => me != null && g.Sender == me && g.Receiver != null).ToList();
            return new GiftListResponse
            {
                Gifts = toMe.Where(g => !g.Ask).Cast<Gift>().ToList(),
                AskingList = toMe.Where(g => g.Ask).Select(g => g.Sender).ToList(),
                AskedList = fromMe.Where(g => g.Ask).Select(g => g.Receiver).ToList(),
                SentList = fromMe.Where(g => !g.Ask).Select(g => g.Receiver).ToList()
            };
        }

        private User RemoveGifts(Player player, Predicate<SentGift> which)
        {
            _gifts.RemoveAll(which);
            return player.User;
        }

        /// <summary>
        /// Removes the gifts of the request's ids that are the user's to remove (whose).
        /// </summary>
        private User RemoveGiftsById(Call call, Func<SentGift, bool> whose)
        {
            var typed = call.Read<CollectGiftsRequest>().Gifts ?? new List<TypedGifts>();
            var ids = typed.Where(t => t.Ids != null).SelectMany(t => t.Ids).ToList();
            return RemoveGifts(call.Player, g => whose(g) && ids.Contains(g.Id.ToString()));
        }

        private static bool IsAskBetween(SentGift ask, string me, List<string> others)
        {
            others = others ?? new List<string>();
            return (ask.Sender == me && others.Contains(ask.Receiver)) || (ask.Receiver == me && others.Contains(ask.Sender));
        }

        #endregion

        #region Payment

        /// <summary>
        /// Opens a transaction in progress. It is never paid: no store purchase can be verified
        /// here, so finishing it is refused.
        /// </summary>
        private PurchaseTransaction StartPurchase()
        {
            var transaction = new PurchaseTransaction { TransactionId = ++_lastTransactionId, Status = "in_progress" };
            _transactions[transaction.TransactionId.Value] = transaction;
            return transaction;
        }

        private object FinishPurchase(FinishPurchaseRequest request)
        {
            if (request.TransactionId == null || !_transactions.ContainsKey(request.TransactionId.Value))
            {
                throw new ApiError("E_TRANSACTION_NOT_FOUND");
            }
            throw new ApiError("E_INCORRECT_PURCHASE_DATA");
        }

        private object CancelPurchase(CancelPurchaseRequest request)
        {
            PurchaseTransaction transaction;
            if (request.PurchaseTransactionId == null || !_transactions.TryGetValue(request.PurchaseTransactionId.Value, out transaction))
            {
                throw new ApiError("E_TRANSACTION_NOT_FOUND");
            }
            transaction.Status = "canceled";
            return null;
        }

        #endregion

        #region Contests

        /// <summary>
        /// The contest of this week, on every machine that it was asked for.
        /// </summary>
        private DetailedContestInfo RunningContest()
        {
            NextPeriod();
            var end = _periodStart.AddDays(7);
            return new DetailedContestInfo
            {
                Id = _contestId,
                Name = "Contest " + _contestId,
                ContestStart = Millis(_periodStart),
                ContestEnd = Millis(end),
                TimeMsToEnd = Millis(end) - Millis(Now),
                Machines = _machines,
                UsersCount = PointsOf(_contestId).Count,
                Prizes = new List<ContestPrize>()
            };
        }

        private GetRunningContestsByMachineResponse GetRunningContestByMachine(long? machineId)
        {
            if (machineId != null && !_machines.Contains(machineId.ToString()))
            {
                _machines.Add(machineId.ToString());
            }
            return new GetRunningContestsByMachineResponse { Contest = RunningContest() };
        }

        private ContestsSchedule GetContestsSchedule()
        {
            var next = RunningContest();
            return new ContestsSchedule
            {
                Schedules = new List<ContestScheduleResult> { new ContestScheduleResult { Id = next.Id + 1, NextStart = next.ContestEnd } },
                CurrentTime = Millis(Now)
            };
        }

        /// <summary>
        /// Adds the points to the user's in the running contest. The client sends them masked
        /// with the request's index and its session's hash; the mask is taken off first.
        /// </summary>
        private bool AddPoints(Player player, CollectPoints request)
        {
            var hash = 0;
            foreach (var c in request.Session)
            {
                hash = 31 * hash + c;
            }
            var points = (int)(request.Count ^ hash) ^ ((int)request.Index & int.MaxValue);
            NextPeriod();
            var contest = PointsOf(_contestId);
            contest[player] = (contest.ContainsKey(player) ? contest[player] : 0) + points;
            return true;
        }

        private OpponentsAndPrize CollectPointsAndGetOpponents(Player player, CollectPointsAndGetOpponentsRequest request)
        {
            AddPoints(player, new CollectPoints { Session = request.Session, Index = request.Index, Count = request.Count });
            return GetOpponents(player, request.ContestId, request.Range);
        }

        /// <summary>
        /// The users placed within range of the user's place (all without a range).
        /// </summary>
        private OpponentsAndPrize GetOpponents(Player player, long? contestId, int? range)
        {
            var id = contestId ?? _contestId;
            var standings = Standings(id);
            var mine = standings.FirstOrDefault(u => u.UserId == player.Id.ToString());
            var place = mine == null ? standings.Count + 1 : mine.Place;
            return new OpponentsAndPrize
            {
                ContestId = id,
                Place = mine == null ? (int?)null : mine.Place,
                TotalUsersCount = standings.Count,
                ContestEnded = id != _contestId,
                MsToFinish = Math.Max(0, Millis(_periodStart.AddDays(7)) - Millis(Now)),
                Opponents = standings.Where(u => range == null || Math.Abs(u.Place - place) <= range).ToList()
            };
        }

        private ContestWinners GetContestWinners(long? contestId)
        {
            return new ContestWinners { Winners = Standings(contestId ?? _contestId), AllPrizes = new List<ContestPrize>() };
        }

        private GetContestResultAndWinners GetContestResultAndWinners(Player player, long? contestId)
        {
            return new GetContestResultAndWinners { UserContestHistory = CollectContestResult(player, contestId), ContestWinners = GetContestWinners(contestId) };
        }

        /// <summary>
        /// The user's result in an ended contest; once read, the contest counts as rewarded.
        /// </summary>
        private UserContestHistory CollectContestResult(Player player, long? contestId)
        {
            var result = History(player, contestId ?? _contestId);
            if (result.ContestId != _contestId)
            {
                _rewarded.Add(player.Id + "/" + result.ContestId);
            }
            return result;
        }

        /// <summary>
        /// The user's results in the contests that ended.
        /// </summary>
        private UserContestHistoryCollection GetContestHistory(Player player)
        {
            NextPeriod();
            return new UserContestHistoryCollection
            {
                Items = _contestPoints.Keys.Where(id => id != _contestId && PointsOf(id).ContainsKey(player)).OrderBy(id => id).Select(id => History(player, id)).ToList()
            };
        }

        private UserContestHistory History(Player player, long contestId)
        {
            var mine = Standings(contestId).FirstOrDefault(u => u.UserId == player.Id.ToString());
            return new UserContestHistory
            {
                Id = player.Id + "/" + contestId,
                ContestId = contestId,
                ContestName = "Contest " + contestId,
                UserId = player.Id,
                Score = mine == null ? 0 : mine.Scores,
                Place = mine == null ? 0 : mine.Place,
                Rewarded = _rewarded.Contains(player.Id + "/" + contestId)
            };
        }

        private List<ContestUser> Standings(long contestId)
        {
            var place = 0;
            return PointsOf(contestId).OrderByDescending(p => p.Value).Select(p => new ContestUser
            {
                UserId = p.Key.Id.ToString(),
                SocialId = p.Key.SocialId,
                Name = p.Key.User.Name,
                Scores = (int)p.Value,
                Place = ++place,
                ContestId = contestId
            }).ToList();
        }

        private Dictionary<Player, long> PointsOf(long contestId)
        {
            Dictionary<Player, long> points;
            if (!_contestPoints.TryGetValue(contestId, out points))
            {
                points = new Dictionary<Player, long>();
                _contestPoints[contestId] = points;
            }
            return points;
        }

        #endregion
    }
}
