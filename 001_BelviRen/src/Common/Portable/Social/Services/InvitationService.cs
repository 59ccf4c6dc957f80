/*
 * Keeps friend invitations, each a user id with a Unix timestamp, serialized through the
 * serializer into one config file. Adding reloads the stored list, appends entries stamped with
 * the current UTC time and writes the list back. Reading drops entries older than the configured
 * duration, keeps one entry per user id, stores the pruned list and returns the ids. Load and save
 * swallow every exception, so an unreadable store acts as empty and a failed write loses only that
 * change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Network;
using BelviRen.Play;
using BelviRen.Utils;

namespace BelviRen.Common.Portable.Social.Services
{
    public class InvitationService : IInvitationService
    {
        private const string ConfigStoreName = "Configs";
        private const string InvitationsStoreName = "Invitations";

        private readonly IJsonSerializer _serializer;
        private readonly ConfigFile _invitedFriendsStore;
        private readonly int _invitationDurationMinutes;

        public InvitationService(IJsonSerializer serializer, ConfigManager configManager, ConfigProvider configProvider)
        {
            _serializer = serializer;

            var cfs = configManager.GetConfigFileStore(ConfigStoreName);
            _invitedFriendsStore = cfs.GetOrAddConfigFile(InvitationsStoreName);

            var config = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            // With no configured value, invitations stay valid for 24 * 60 = 1440 minutes, which
            // is one day.
            _invitationDurationMinutes = config.InvitationDurationMinutes ?? 24 * 60;
        }

        public List<string> GetFriendIdsWithValidInvitations()
        {
            IEnumerable<Invitation> invitations = LoadInvitationsFromStore();

            // An invitation stamped at 10:00 UTC with 1440 minutes stays valid until 10:00 the
            // next day. Distinct keeps the first entry it meets for each user id, which is the
            // earliest added, so re-inviting a friend while an invitation is still valid does not
            // extend it.
            List<Invitation> actualInvitations = invitations.Where(i =>
                DateTimeEx.UnixTimestampToDateTime(i.Timestamp).AddMinutes(_invitationDurationMinutes) > DateTime.UtcNow
            ).Distinct(new InvitationComparer()).ToList();

            // Writing the pruned list back stops expired and duplicate entries from piling up in
            // the store.
            SaveInvitationsToStore(actualInvitations);

            return actualInvitations.Select(i => i.UserId).ToList();
        }

        public void AddInvitationsForFriends(IEnumerable<string> ids)
        {
            // The loaded entries are kept as they are, including expired ones and duplicates; only
            // GetFriendIdsWithValidInvitations prunes them.
            var actualInvitations = LoadInvitationsFromStore().ToList();

            actualInvitations.AddRange(ids.Select(id => new Invitation
            {
                UserId = id,
                Timestamp = DateTime.UtcNow.DateTimeToUnixTimestamp()
            }));

            SaveInvitationsToStore(actualInvitations);
        }

        private IEnumerable<Invitation> LoadInvitationsFromStore()
        {
            List<Invitation> actualInvitations = null;

            try
            {
                using (ConfigEditor editor = _invitedFriendsStore.GetEditor())
                    actualInvitations = _serializer.Deserialize<List<Invitation>>(editor.Data);
            }
            catch (Exception)
            {
                // looks like config not exists or broken
            }

            // A missing or broken store, or one that deserializes to null, gives an empty list, so
            // callers never get null.
            return actualInvitations ?? new List<Invitation>();
        }

        private void SaveInvitationsToStore(IEnumerable<Invitation> invitations)
        {
            try
            {
                using (ConfigEditor editor = _invitedFriendsStore.GetEditor())
                    editor.Data = _serializer.Serialize(invitations.ToList());
            }
            catch (Exception)
            {
                // can't write
            }
        }

        private class Invitation
        {
            public string UserId { get; set; }
            public long Timestamp { get; set; }
        }

        /// <summary>
        /// Two invitations count as equal when their user ids match, whatever their timestamps.
        /// </summary>
        private class InvitationComparer : IEqualityComparer<Invitation>
        {
            public bool Equals(Invitation x, Invitation y)
            {
                return x.UserId == y.UserId;
            }

            public int GetHashCode(Invitation obj)
            {
                return obj.UserId.GetHashCode();
            }
        }
    }
}
