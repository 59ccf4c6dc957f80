/*
 * Tracks friend invitations: it lists the friend ids that still have valid invitations and adds
 * invitations for a set of ids.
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
