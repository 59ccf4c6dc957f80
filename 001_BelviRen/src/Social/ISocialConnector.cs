/*
 * Social network contracts. FacebookMessages holds two message strings, and MessageType numbers
 * message kinds starting from 1. ISocialConnector covers connecting normally or standalone,
 * sharing a score or sharing via a top panel, and showing invitable friends through menu UI. It
 * also sends messages with an id, text, image, button text and target user ids.
 */
using System.Threading.Tasks;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen.Social
{
	public static class FacebookMessages
	{
		public const string SendGift = "Free life";
		public const string Invite = "Wild Road";
	}

	/// <summary>
	/// No member has the value 0, so a default MessageType has no named value.
	/// </summary>
	public enum MessageType
	{
		Invite = 1,
		Help = 2,
		Beatme = 3,
		Reward = 4
	}

    public interface ISocialConnector
    {
        Task Connect();
		Task ConnectStandalone();

        /// <summary>
        /// Shares the score.
        /// </summary>
        /// <param name="score">Score.</param>
        Task ShareScore(int score);

		Task Share(TopPanel top, IScreenShower screenShower);

		Task BeSocial ();

        /// <summary>
        /// Shows window with inviteable friends.
        /// </summary>
        /// <returns>Task.</returns>
		Task ShowInviteFriends(ILoadingScreen loadingScreen, MenuNodesFactory menuFactory, TopPanel top, IScreenShower screenShower);

        /// <summary>
        /// SendMessage returns a Task&lt;bool&gt; that can be awaited, while SendMessageAsync
        /// returns void and cannot be awaited.
        /// </summary>
        Task<bool> SendMessage(int messageId, string message, string img, string buttonText, params string[] userIds);
        void SendMessageAsync(int messageId, string message, string img, string buttonText, params string[] userIds);
    }
}
