/*
 * Returns a List of friend ids that have valid invitations, and adds invitations for any sequence
 * of friend ids.
 */
using System.Collections.Generic;

namespace BelviRen.Common.Portable.Social.Services
{
    public interface IInvitationService
    {
        List<string> GetFriendIdsWithValidInvitations();
        void AddInvitationsForFriends(IEnumerable<string> ids);
    }
}
