/*
 * Avatar kinds, each tied to an uppercase string key by Description.
 */
using BelviRen.Network.Utils;

namespace BelviRen.Downloading.Icons
{
    public enum AvatarType
    {
        [Description("AVATAR")]
        FriendAvatar,

        [Description("CONTESTAVA")]
        ContestsAvatar,
    }
}
