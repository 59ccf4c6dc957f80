/*
 * Wraps the gift endpoints of GiftApiService. Each method builds a request carrying the current
 * session token and the formatted time zone. It then calls the API through MaybeEx.Try and hands
 * back the resulting task, with CollectGift and ListGifts returning a Maybe. Sent and collected
 * gifts use the type "lives". Asking and cancelling send only the friends' social ids. Asking for
 * gifts also reports the number of friends asked to the challenge system, before the request is
 * sent.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Utils;
using BelviRen.Challenge;
using BelviRen.Network.Utils;

namespace BelviRen.Social.Services
{
    public class GiftService : IGiftService
    {

        private readonly GiftApiService _apiService;
        private readonly ISessionHolder _sessionHolder;
        private ChallengeSystem _challengeSystem;

        /// <summary>
        /// This type is put on the send and collect requests only; the ask and cancel requests
        /// carry no type.
        /// </summary>
        private const string GiftType = "lives";

        public GiftService(GiftApiService apiService, ISessionHolder sessionHolder, ChallengeSystem challengeSystem)
        {
            _apiService = apiService;
            _sessionHolder = sessionHolder;
            _challengeSystem = challengeSystem;
        }

        public Task SendGift(string socialId)
        {
            // The single receiver id is wrapped in a one-element list, so each call sends to one
            // friend.
            var request = new GiftSendRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                Type = GiftType,
                ReceiverSocialIds = new List<string>{ socialId }
            };
            return MaybeEx.Try(FuncEx.Make(() => _apiService.SendGift(request))).Do();
        }


        public Task AskForGift(List<string> socialId)
        {
            // This runs before the request is sent, so the ask is counted even if the API call
            // fails; a null list throws here, before anything is sent.
            _challengeSystem.FriendAskedForGift(socialId.Count);

            var request = new GiftAskRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                AskingSocialIds = socialId,
            };
            return MaybeEx.Try(FuncEx.Make(() => _apiService.AskForGifts(request))).Do();
        }

        public Task CancelGifts(List<string> socialId)
        {
            // Cancelling reuses GiftAskRequest and the same AskingSocialIds field as asking; only
            // the API method called is different.
            var request = new GiftAskRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                AskingSocialIds = socialId
            };
            return MaybeEx.Try(FuncEx.Make(() => _apiService.CancelAskForGifts(request))).Do();
        }

        public Task<Maybe<User>> CollectGift(long id)
        {
            var request = new CollectGiftsRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                Gifts = new List<TypedGifts>{
                    new TypedGifts{
                        // The numeric id is sent as its decimal string inside one "lives" entry,
                        // so an id of 42 becomes Ids ["42"].
                        Type = GiftType,
                        Ids = new List<string>{
                            id.ToString()
                        }
                    }
                }
            };

            return MaybeEx.Try(FuncEx.Make(() => _apiService.CollectGiftById(request))).Do();
        }

        public Task<Maybe<GiftListResponse>> ListGifts()
        {
            // The list request carries only the session and the time zone.
            var request = new BaseGiftRequest
            {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone()
            };
            return MaybeEx.Try(FuncEx.Make(()=>_apiService.ListGifts(request))).Do();
        }
    }
}
