/*
 * Calls the game API for the scoreboard, game configs and the player's saved profile, with each
 * request carrying the current session token. When sending a profile, the user's key numbers are
 * written as an underscore-separated prefix ahead of the serialized profile JSON. That combined
 * text is signed with the session token, and the signature goes out as DeviceUid. When a state is
 * read back, its DeviceUid is decrypted with the same token and split at the first "{" into the
 * prefix and the JSON, and the prefix is parsed back into the User. FormatImportantFields and
 * UpdateImportantFields must keep the same field order.
 */
namespace BelviRen.Social.Services
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using BelviRen.Common.Portable;
    using BelviRen.Network;
    using Network.Api.Common.Dto;
    using Network.Api.Game.Dto;
    using Pulse;
    using Utils;
    using BelviRen.Network.Utils;
    using BelviRen.Utils;

    public class SocialService : ISocialService
    {
        private readonly ISessionHolder _sessionHolder;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly GameApiService _gameApiService;
        private ICryptoManager _cryptoManager;

        public SocialService(GameApiService gameApiService, ISessionHolder sessionHolder, IUserInfoHolder userInfoHolder, ICryptoManager cryptoManager, IScoreBoardSocialInfo scoreBoardSocialInfo)
        {
            _sessionHolder = sessionHolder;
            _userInfoHolder = userInfoHolder;
            _gameApiService = gameApiService;
            _cryptoManager = cryptoManager;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
        }

        /// <summary>
        /// Sends only the session token and returns whatever the Maybe-wrapped call produced.
        /// </summary>
        public async Task<GetScoreBoardResponse> GetScoreBoard()
        {
            var response =
                await
                    FuncEx.Do(
                        MaybeEx.Try(FuncEx.Make<GetScoreBoardResponse>(() => _gameApiService.GetScoreboard(new BaseRequest { Session = _sessionHolder.SessionToken }))));
            return response.Value;
        }

        /// <summary>
        /// The profile as the server keeps it: the important fields decrypted and read into User,
        /// the profile JSON, and the rewards. Exists is false when the server has no profile.
        /// </summary>
        public class DecryptedProfileInfo
        {
            public bool Exists { get; set; }
            public string ProfileData { get; set; }
            public User User { get; set; }
            public string RewardData { get; set; }
        }

        /// <summary>
        /// Uploads the local profile, together with any reward and overtaken users, then decodes
        /// the state the server returns. Unlike GetProfile, it takes the decrypted text to always
        /// hold both parts, so a text with no "{" makes Substring throw.
        /// </summary>
        public async Task<Maybe<DecryptedProfileInfo>> SyncProfile(RewardData rewardData, String[] overtakenUsers = null)
        {
            var stateOption = await SendProfileInternal(rewardData, overtakenUsers);
            return stateOption.Do(state =>
            {
                var deviceUid = _cryptoManager.Decrypt(state.DeviceUid, _sessionHolder.SessionToken);
                // Example: "12.500_3.000_7_2_100.000_5{...}" gives stateIndex 26, so impFields is
                // "12.500_3.000_7_2_100.000_5" and profileData starts at "{".
                var stateIndex = deviceUid.IndexOf("{", StringComparison.OrdinalIgnoreCase);
                var impFields = deviceUid.Substring(0, stateIndex);
                var profileData = deviceUid.Substring(stateIndex);
                var user = UpdateImportantFields(state.User, impFields);

                return new DecryptedProfileInfo { Exists = true, ProfileData = profileData, User = user, RewardData = state.Reward };
            });
        }

        public async Task<Maybe<DecryptedProfileInfo>> GetProfile()
        {
            var stateOption = await GetProfileInternal();
            return stateOption.Do(state =>
            {
                var deviceUid = _cryptoManager.Decrypt(state.DeviceUid, _sessionHolder.SessionToken);
                var stateIndex = deviceUid.IndexOf("{", StringComparison.OrdinalIgnoreCase);
                // The profile exists only when there is a non-empty prefix before the JSON.
                if (stateIndex > 0)
                {
                    var impFields = deviceUid.Substring(0, stateIndex);
                    var profileData = deviceUid.Substring(stateIndex);
                    var user = UpdateImportantFields(state.User, impFields);

                    return new DecryptedProfileInfo { Exists = true, ProfileData = profileData, User = user, RewardData = state.Reward };
                }
                // This covers both a stateIndex of 0 (JSON with no prefix) and -1 (no JSON at
                // all). The server's User is returned unchanged, and ProfileData and RewardData
                // are left null.
                return new DecryptedProfileInfo { Exists = false, User = state.User };
            });
        }

        /// <summary>
        /// Same upload as SyncProfile but with no reward, and the returned state is not decoded.
        /// </summary>
        public Task SendProfile(String[] overtakenUsers = null)
        {
            return SendProfileInternal(null, overtakenUsers);
        }

        /// <summary>
        /// Returns an empty list, never null, when the call yields no value or the response has no
        /// Configs.
        /// </summary>
        public async Task<List<GameConfig>> LoadConfigs(List<GameConfigDto> configsList)
        {
            var response =
                await
                    FuncEx.Do(
                        MaybeEx.Try(
                            FuncEx.Make<GetGameConfigResponse>(() => _gameApiService.GetGameConfig(new GetGameConfigRequest { Session = _sessionHolder.SessionToken, Config = configsList }))));

            if (response.HasValue && response.Value.Configs != null)
            {
                return response.Value.Configs;
            }
            return new List<GameConfig>();
        }

        public async Task CollectScoreBoard()
        {
            var request = new BaseRequest { Session = _sessionHolder.SessionToken };
            // The call is not wrapped in MaybeEx.Try, so any exception from the API reaches the
            // caller.
            await _gameApiService.CollectScoreBoard(request);
        }

        private Task<Maybe<StateInfo>> SendProfileInternal(RewardData rewardData, String[] overtakenUsers)
        {
            var stream = new MemoryStream();

            _userInfoHolder.Profile.Save(stream.AsNotOwningStream());
            // Save leaves the position after the written bytes, and rewinding lets the profile be
            // read from its first byte.
            stream.Seek(0, SeekOrigin.Begin);

            var data = stream.AsString();


            // Stays null when no users are given, so the request then carries no id list.
            List<long> users = null;
            if (overtakenUsers != null && overtakenUsers.Length > 0)
            {
                users = overtakenUsers.Select(sid =>
                {
                    long idLong;
                    // An id that fails to parse is added as 0. For example, ["42", "x"] becomes
                    // [42, 0].
                    long.TryParse(sid, out idLong);
                    return idLong;
                }).ToList();
            }

            var user = _userInfoHolder.GetUserInfo();
            // This is the same prefix-plus-JSON layout that GetProfile later splits at the first
            // "{".
            var units = FormatImportantFields(user) + data;
            var signature = _cryptoManager.GetSignature(units, _sessionHolder.SessionToken);
            string reward = null;
            if (rewardData != null)
            {
                // Reward stays null when no rewardData is passed, as happens for SendProfile.
                reward = Newtonsoft.Json.JsonConvert.SerializeObject(rewardData, Newtonsoft.Json.Formatting.Indented);
            }
            var request = new StateRequest
            {
                Session = _sessionHolder.SessionToken,
                User = user,
                Data = data,
                OutrunUsersIds = users,
                DeviceUid = signature,
                Reward = reward
            };

            return FuncEx.Do(MaybeEx.Try(FuncEx.Make(() => _gameApiService.UpdateState(request))));
        }

        private Task<Maybe<StateInfo>> GetProfileInternal()
        {
            var request = new BaseRequest
            {
                Session = _sessionHolder.SessionToken
            };
            return FuncEx.Do(MaybeEx.Try(FuncEx.Make(() => _gameApiService.GetState(request))));
        }

        /// <summary>
        /// Reads five underscore-terminated fields in a fixed order, then takes the rest as Lives.
        /// It writes them into the given dto and returns that same object.
        /// "12.500_3.000_7_2_100.000_5" gives Balance 12.5, Experience 3, Gems 7, Level 2, Score
        /// 100 and Lives 5. A field written as "null" by Format makes Parse throw.
        /// </summary>
        private User UpdateImportantFields(User dto, string data)
        {
            var localData = data;

            var field = localData.Substring(0, localData.IndexOf('_'));
            localData = localData.Remove(0, localData.IndexOf('_') + 1);
            dto.Balance = double.Parse(field);

            field = localData.Substring(0, localData.IndexOf('_'));
            localData = localData.Remove(0, localData.IndexOf('_') + 1);
            dto.Experience = double.Parse(field);

            field = localData.Substring(0, localData.IndexOf('_'));
            localData = localData.Remove(0, localData.IndexOf('_') + 1);
            dto.Gems = int.Parse(field);

            field = localData.Substring(0, localData.IndexOf('_'));
            localData = localData.Remove(0, localData.IndexOf('_') + 1);
            dto.Level = int.Parse(field);

            field = localData.Substring(0, localData.IndexOf('_'));
            localData = localData.Remove(0, localData.IndexOf('_') + 1);
            dto.Score = double.Parse(field);

            dto.Lives = int.Parse(localData);
            return dto;
        }

        /// <summary>
        /// The field order here must match the order UpdateImportantFields reads, because the
        /// prefix carries no field names.
        /// </summary>
        private String FormatImportantFields(User dto)
        {
            var builder = new System.Text.StringBuilder();
            builder.Append(Format(dto.Balance));
            builder.Append('_');

            builder.Append(Format(dto.Experience));
            builder.Append('_');

            builder.Append(Format(dto.Gems));
            builder.Append('_');

            builder.Append(Format(dto.Level));
            builder.Append('_');

            builder.Append(Format(dto.Score));
            builder.Append('_');

            builder.Append(Format(dto.Lives));

            return builder.ToString();
        }

        /// <summary>
        /// Writes three decimals, so 12.5 becomes "12.500" and a missing value becomes "null".
        /// </summary>
        string Format(double? val)
        {
            if (!val.HasValue)
            {
                return "null";
            }
            return String.Format("{0:0.000}", val.Value);
        }

        /// <summary>
        /// Writes plain digits, so 7 becomes "7" and a missing value becomes "null".
        /// </summary>
        string Format(int? val)
        {
            if (!val.HasValue)
            {
                return "null";
            }
            return String.Format("{0}", val.Value);
        }
    }
}
