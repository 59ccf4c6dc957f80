/*
 * Declares asynchronous social game calls. They fetch or collect the scoreboard, sync or send the
 * profile with optional overtaken user ids, fetch the profile, and load game configs by key list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Social.Network.Api.Game.Dto;

namespace BelviRen.Social.Services
{
    public interface ISocialService
    {
        Task<GetScoreBoardResponse> GetScoreBoard();

        Task CollectScoreBoard();

        Task SyncProfile(RewardData rewardData, string[] overtakenUsers = null);

        Task SendProfile(string[] overtakenUsers = null);

        Task GetProfile();

        Task<List<GameConfig>> LoadConfigs(List<string> keys);

    }
}
