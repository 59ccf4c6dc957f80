/*
 * Binds InviteFriendModel rows to InviteFriendsItemView views created by the supplied child view
 * creator.
 */
using BelviRen.Common.CachedTable;
using BelviRen.Common.MVC;

namespace BelviRen.Lobby.InviteFriends
{
    internal class InviteFriendsScrollBinding : CachedDataViewBinding<InviteFriendModel, InviteFriendsItemView>
    {
		public InviteFriendsScrollBinding(IChildViewCreator<InviteFriendsItemView> childProvider)
            : base(childProvider)
        {
        }
    }
}
