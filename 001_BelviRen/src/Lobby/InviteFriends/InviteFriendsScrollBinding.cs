/*
 * Binds the invite table view to row views taken from the given child view creator.
 */
using BelviRen.Common.MVC;

namespace BelviRen.Lobby.InviteFriends
{
	internal class InviteFriendsScrollBinding : CachedScrollBindingBase<InviteFriendModel, InviteFriendsItemView>
	{
		public InviteFriendsScrollBinding(IChildViewCreator<InviteFriendsItemView> childProvider)
			: base(childProvider)
		{
		}
	}
}
