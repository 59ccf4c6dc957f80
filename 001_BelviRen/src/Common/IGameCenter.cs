using System.Threading.Tasks;

namespace BelviRen.Common
{
    /// <summary>
    /// All four operations return tasks, and scores are passed as long values.
    /// </summary>
    public interface IGameCenter
    {
        /// <summary>
        /// Reports score to leaderboards (gamecenter).
        /// </summary>
        Task ReportScore(long score);

        /// <summary>
        /// Displays leaderbords
        /// </summary>
        Task ShowLeaderboard();

        /// <summary>
        /// Connects to gamecenter silently.
        /// </summary>
        Task Connect();

        /// <summary>
        /// Signs in to gamecenter.
        /// </summary>
        Task SignIn();
    }
}
