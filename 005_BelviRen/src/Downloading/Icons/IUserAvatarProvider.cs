/*
 * Extends IImageLoader with avatar lookups keyed either by a User or by a social id and an avatar
 * id, each with a Size. These overloads mirror the base TryGetIcon, GetIcon and IsIconReady.
 */
using System.Threading.Tasks;

using Pulse;
using Pulse.Graphics;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Downloading.Icons
{
    public interface IUserAvatarProvider : IImageLoader
    {
        Task<Texture2D> GetIcon(User user, Size size);

        bool IsIconReady(User user, Size size);

        bool IsIconReady(string socialId, string avatarId, Size size);

        Task<Texture2D> GetIcon(string socialId, string avatarId, Size size);

        Texture2D TryGetIcon(string socialId, string avatarId, Size avatarSize);
    }
}
