/*
 * Fixed text strings for sending gifts and invites.
 */
namespace BelviRen.Social
{
    public static class FacebookMessages
    {
        public const string SendGift = "Free life";
        public const string Invite = "Wild Road"; 
    }
}
