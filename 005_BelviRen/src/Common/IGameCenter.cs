/*
 * Asynchronous game service contract: connect, sign in, report a score and show the leaderboard.
 */
using System.Threading.Tasks;

namespace BelviRen.Common {
	public interface IGameCenter {
		Task ReportScore (long score);
		Task ShowLeaderboard();
		Task Connect();
		Task SignIn();
	}
}
