/*
 * Exposes the current profile, social id, name, social-mode flag and a settable scoreboard
 * position. ProfileChanged carries a bool, UpdateProfile and SetProfile each take string data with
 * a User, and Update receives game time. LoginMode lists StandAlone and Facebook.
 */
using System;
using BelviRen.Common;
using User = BelviRen.Social.Network.Api.Common.Dto.User;

namespace BelviRen.Social.Services
{
    public interface IUserInfoHolder
    {
        event Action<bool> ProfileChanged;

        Profile Profile { get; }

        User GetUserInfo();

        string SocialId { get; }

        bool IsSocialMode { get; }

        string Name { get; }

        void UpdateProfile(string data, User user);

        void SetProfile(string data, User user);

        void SaveProfile();

        int ScoreboardPosition { get; set; }

        void Update(Pulse.GameTime time);
    }

    public enum LoginMode
    {
        StandAlone,
        Facebook
    }
}
