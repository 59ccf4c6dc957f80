/*
 * Converts Lanmeza contact dictionaries, keyed by user id, into BelviRenUser lists. Each variant
 * picks which entries to keep by the contact's Has flag, then maps every kept entry through
 * ToBelviRenUser with the same auth config.
 */
using System.Collections.Generic;
using BelviRen.Network;
using System.Linq;

namespace BelviRen.Lanmeza
{
    public static class LanmezaContactEx
    {
        /// <summary>
        /// Name becomes FullName, and Photo is inserted into the config's AvatarUrl format string,
        /// so a format "{0}.png" with Photo "p1" gives "p1.png"; first and last names are left
        /// empty.
        /// </summary>
        public static BelviRenUser ToBelviRenUser(LanmezaContact contact, string id, LanmezaAuthConfig lanmezaAuthConfig)
        {
            if (contact != null)
            {
                return new BelviRenUser
                {
                    FirstName = string.Empty,
                    LastName = string.Empty,
                    FullName = contact.Name,
                    AvatarUrl = string.Format(lanmezaAuthConfig.AvatarUrl, contact.Photo),
                    Id = id
                };
            }
            return null;
        }

        public static IEnumerable<BelviRenUser> ToBelviRenUsers(this Dictionary<string, LanmezaContact> users, LanmezaAuthConfig lanmezaAuthConfig)
        {
            if (users != null)
            {
                return users
                    .Where(u => !u.Value.Has)
                    .Select(user => ToBelviRenUser(user.Value, user.Key, lanmezaAuthConfig)).ToList();
            }
            return null;
        }

        public static IEnumerable<BelviRenUser> ToLifeBelviRenUsers(this Dictionary<string, LanmezaContact> users, LanmezaAuthConfig lanmezaAuthConfig)
        {
            if (users != null)
            {
                return users
                    .Select(user => ToBelviRenUser(user.Value, user.Key, lanmezaAuthConfig)).ToList();
            }
            return null;
        }

        public static IEnumerable<BelviRenUser> ToRequestGiftUsers(this Dictionary<string, LanmezaContact> users, LanmezaAuthConfig lanmezaAuthConfig, List<string> ids)
        {
            if (users != null)
            {
                return users
                    .Where(u => u.Value.Has && ids.Contains(u.Key))
                    .Select(user => ToBelviRenUser(user.Value, user.Key, lanmezaAuthConfig)).ToList();
            }
            return null;
        }
    }
}
