/*
 * Wraps the gift API for a single gift type, "lives": sending, collecting and listing gifts. Each
 * request is stamped with the session holder's current token and a formatted time zone. Each API
 * call is passed through FuncEx's Make, Try and Do chain and returned as a task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Utils;

namespace BelviRen.Social.Services {
    public class GiftService : IGiftService {
        private const string GiftType = "lives";
        private readonly GiftApiService _apiService;
        private readonly ISessionHolder _sessionHolder;

        public GiftService(GiftApiService apiService, ISessionHolder sessionHolder)
        {
            _apiService = apiService;
            _sessionHolder = sessionHolder;
        }

        /// <summary>
        /// One call targets one receiver, even though the request field takes a list.
        /// </summary>
        public Task SendGift(string socialId) {
            var request = new GiftSendRequest {
                Session = _sessionHolder.SessionToken, TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                Type = GiftType, ReceiverSocialIds = new List<string> {socialId}
            };

            // The request is built before the lambda, so the session token is the one current when
            // SendGift is called.
            return FuncEx.Make(() => _apiService.SendGift(request)).Try().Do();
        }

        public Task<Maybe<User>> CollectGift(long id) {
            // The numeric id is sent as its decimal string, inside a single TypedGifts entry of
            // type "lives".
            var request = new CollectGiftsRequest {
                Session = _sessionHolder.SessionToken,
                TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone(),
                Gifts = new List<TypedGifts>() {
                    new TypedGifts() {Type = GiftType, Ids = new List<string>() {id.ToString()}}
                }
            };

            return FuncEx.Make(() => _apiService.CollectGiftById(request)).Try().Do();
        }

        public Task<Maybe<GiftListResponse>> ListGifts() {
            // Listing carries only the session and time zone, with no gift type filter in the
            // request.
            var request = new BaseGiftRequest {Session = _sessionHolder.SessionToken, TimeZoneId = TimeZoneFormatter.GetFormattedTimeZone() };

            return FuncEx.Make(() => _apiService.ListGifts(request)).Try().Do();
        }
	}
}
