/*
 * Scoreboard and profile calls, all awaitable. SyncProfile and GetProfile return a Maybe of
 * SocialService.DecryptedProfileInfo, and overtakenUsers is optional, defaulting to null.
 * LoadConfigs takes a list of GameConfigDto and yields a list of GameConfig.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Game.Dto;

namespace BelviRen.Social.Services
{
    public interface ISocialService
    {
        Task<GetScoreBoardResponse> GetScoreBoard();

        Task CollectScoreBoard();

        Task<Maybe<SocialService.DecryptedProfileInfo>> SyncProfile(RewardData rewardData, 
            string[] overtakenUsers = null);

        Task SendProfile(string[] overtakenUsers = null);

        Task<Maybe<SocialService.DecryptedProfileInfo>> GetProfile();

        Task<List<GameConfig>> LoadConfigs(List<GameConfigDto> configsList);
    }
}
