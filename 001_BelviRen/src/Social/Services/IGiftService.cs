/*
 * Declares asynchronous gift calls: send to a social id, collect by numeric id with an optional
 * user result, and list gifts.
 */
using System.Threading.Tasks;
   using BelviRen.Network;
   using BelviRen.Social.Network.Api.Common.Dto;
   using BelviRen.Social.Network.Api.Gift.Dto;

namespace BelviRen.Social.Services
{
    public interface IGiftService 
    {
        Task SendGift(string socialId);

        Task<Maybe<User>> CollectGift(long id);

        Task<Maybe<GiftListResponse>> ListGifts();
    }
}
