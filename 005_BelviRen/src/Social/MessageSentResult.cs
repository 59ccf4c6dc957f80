/*
 * Lists which users were invited and which failed.
 */
using System.Collections.Generic;

namespace BelviRen.Social
{
    public class MessageSentResult
    {
        public MessageSentResult(List<string> invitedUsers, List<string> failedUsers)
        {
            InvitedUsers = invitedUsers;
            FailedUsers = failedUsers;
        } 

        public MessageSentResult()
        {
            InvitedUsers = new List<string>();
            FailedUsers = new List<string>();
        }

        /// <summary>
        /// True only when FailedUsers exists and is empty. A null list passed to the first
        /// constructor makes this false, because null == 0 is false.
        /// </summary>
        public bool Success
        {
            get
            {
                return FailedUsers?.Count == 0;
            }
        }

        public List<string> InvitedUsers { get; private set; } 

        public List<string> FailedUsers { get; private set; }
    }
}
