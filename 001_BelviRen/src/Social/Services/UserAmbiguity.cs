/*
 * Pairs a new user record with the previous one, both set once at construction and read-only
 * afterwards.
 */
namespace BelviRen.Social.Services
{
    using Network.Api.Common.Dto;

    public class UserAmbiguity
    {
        public UserAmbiguity(User newUser, User previousUser)
        {
            NewUser = newUser;
            PreviousUser = previousUser;
        }

        public User NewUser { get; private set; }

        public User PreviousUser { get; private set; }
    }
}
