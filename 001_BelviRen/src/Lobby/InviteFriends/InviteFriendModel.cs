/*
 * Row data for the invite-friends list: the user, registered with the base icon model by its id,
 * plus whether its checkbox is ticked.
 */
using BelviRen.Common.MVC;
using BelviRen.Network;

namespace BelviRen.Lobby.InviteFriends
{
    public class InviteFriendModel : IconModelBase
    {
        public InviteFriendModel(BelviRenUser user, bool defaultCheckboxesValue = false) : base(user.Id)
        {
            User = user;
            Selected = defaultCheckboxesValue;
        }

        public BelviRenUser User { get; set; }

        public bool Selected { get; set; }
    }
}
