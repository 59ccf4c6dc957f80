/*
 * Extends IImageLoader with avatar access by User or by social id at a given Size: readiness
 * checks, async fetches, and a non-awaiting TryGetIcon for social ids.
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

		bool IsIconReady(string socialId, Size size);
		Task<Texture2D> GetIcon(string socialId, Size size);
		Texture2D TryGetIcon(string socialId, Size avatarSize);
    }
}
