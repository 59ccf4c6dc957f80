/*
 * Holds the user's profile: the Profile, user info, social id, name and a social-mode flag. It
 * updates or sets the profile from a data string plus a User, and saves or resets it. It also
 * keeps a settable race id and a scoreboard position. ProfileChanged carries two bools, and Update
 * takes GameTime qualified through global::.
 */
using System;
using BelviRen.Common;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Social.Services
{
    public interface IUserInfoHolder
    {
        event Action<bool, bool> ProfileChanged;

        Profile Profile { get; }

        User GetUserInfo();

        string SocialId { get; }

        bool IsSocialMode { get; }

        string Name { get; }

        void UpdateUserInfo(User user);

        void UpdateProfile(string data, User user);

        /// <summary>
        /// Sets the profile.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="user">User.</param>
        void SetProfile(string data, User user);

        void SaveProfile();

        int ScoreboardPosition { get; set; }

        void Update(global::Pulse.GameTime time);

        void ResetProfile();

        void SetRaceId(string raceId);

        string RaceId { get; }

        void ClearRaceId();
    }

    /// <summary>
    /// StandAlone comes first, so it is the default LoginMode.
    /// </summary>
    public enum LoginMode
    {
        StandAlone,
        Facebook
    }
}
