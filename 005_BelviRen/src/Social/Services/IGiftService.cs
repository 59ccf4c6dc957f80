/*
 * Gift operations keyed by social id. SendGift takes one id, while asking and cancelling take a
 * list. CollectGift takes a long id, and both CollectGift and ListGifts wrap their results in
 * Maybe.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Gift.Dto;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Services
{
    public interface IGiftService
    {
        Task SendGift(string socialId);

        Task AskForGift(List<string> socialId);

        Task CancelGifts(List<string> socialId);       

        Task<Maybe<User>> CollectGift(long id);

        Task<Maybe<GiftListResponse>> ListGifts();
    }
}
