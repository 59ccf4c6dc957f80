/*
 * Declares MessageType and a social connector contract for connecting, sharing, inviting, sending
 * or asking for lives, and sending messages. Every member is awaitable, and only SendMessage
 * yields a result. Several screens take a TopPanel and an IScreenShower.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using BelviRen.Lobby;
using BelviRen.Social.Services;

namespace BelviRen.Social
{
    public enum MessageType
    {
        /// <summary>
        /// Values start at 1, so default(MessageType) is 0, which matches no named member.
        /// </summary>
        Invite = 1,
        Help = 2,
        Beatme = 3,
        Reward = 4
    }

    public interface ISocialConnector
    {
        Task Connect();

        /// <summary>
        /// forceLogout defaults to true.
        /// </summary>
        Task ConnectStandalone(bool forceLogout = true);
        
        Task ShareScore(int score);

        Task Share(TopPanel top, IScreenShower screenShower);

        Task ShareUrl(string url, string message);

        Task BeSocial();
              
        Task ShowInviteFriends(TopPanel top, IScreenShower screenShower);

        Task ShowSendLifes(TopPanel top, IScreenShower screenShower, List<string> requestList);      
             
        Task ShowAskForLife(TopPanel top, IScreenShower screenShower, bool showAllFriends);

        /// <summary>
        /// messageId is a plain int, not MessageType. User ids are passed as params.
        /// </summary>
        Task<MessageSentResult> SendMessage(int messageId, string message, string img, string buttonText, params string[] userIds);
    }
}
