/*
 * Records invited friends with a UTC Unix timestamp in the "Invitations" file of the "Configs"
 * store, and reports which friends still have an unexpired invitation. Adding appends new entries
 * without checking for duplicates. Querying loads the list, keeps only unexpired entries with one
 * per user, writes that pruned list back and returns the user ids. Load and save swallow every
 * exception, so a failed read acts like an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Utils;

namespace BelviRen.Common.Portable.Social.Services
{

    public class InvitationService : IInvitationService
    {


        public InvitationService(IJsonSerializer serializer, ConfigManager configManager, ConfigProvider configProvider)
        {
            _serializer = serializer;

            var store = configManager.GetConfigFileStore(ConfigStoreName);

            _invitedFriendsStore = store.GetOrAddConfigFile(InvitationsStoreName);

            // When the game config leaves InvitationDurationMinutes unset, an invitation lasts
            // 1440 minutes.
            _invitationDurationMinutes = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription()).InvitationDurationMinutes ?? 1440;
        }

        private const string ConfigStoreName = "Configs";
        private const string InvitationsStoreName = "Invitations";

        #region Public API
        public List<string> GetFriendIdsWithValidInvitations()
        {
            var invitations = LoadInvitationsFromStore();

            // An entry stays valid while its timestamp plus the duration is later than now; with
            // 1440 minutes, an invitation sent 23 hours ago is kept and one sent 25 hours ago is
            // dropped. Distinct then keeps the first entry seen for each UserId.
            var validInvitations = invitations.Where(i => i.Timestamp.UnixTimestampToDateTime().AddMinutes(_invitationDurationMinutes) > DateTime.UtcNow)
												.Distinct(new InvitationComparer())
												.ToList();
            // Writing the pruned list back drops expired and duplicate entries from the file as a
            // side effect of the query.
            SaveInvitationsToStore(validInvitations);

            return validInvitations.Select(i => i.UserId).ToList();
        }

        public void AddInvitationsForFriends(IEnumerable<string> ids)
        {
            var invitations = LoadInvitationsFromStore().ToList();

            // Every id in the sequence gets the same current timestamp; re-inviting a friend adds
            // another entry, which the query later collapses.
            invitations.AddRange(ids.Select(id => new Invitation{ UserId = id, Timestamp = DateTime.UtcNow.DateTimeToUnixTimestamp() }));

            SaveInvitationsToStore(invitations);
        }
        #endregion Public API

        #region Helpers

        private IEnumerable<Invitation> LoadInvitationsFromStore()
        {
            List<Invitation> invitations = null;

            try
            {
                using (var editor = _invitedFriendsStore.GetEditor())
                {
                    invitations = _serializer.Deserialize<List<Invitation>>(editor.Data);
                }
            }
            catch (Exception)
            {
            }

            // Both a deserialization failure and a null result become an empty list, so callers
            // never receive null.
            return invitations ?? new List<Invitation>();
        }

        private void SaveInvitationsToStore(IEnumerable<Invitation> invitations)
        {
            try
            {
                using (var editor = _invitedFriendsStore.GetEditor())
                {
                    editor.Data = _serializer.Serialize(invitations.ToList());
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion Helpers

        class Invitation
        {
            public string UserId { get; set; }
            public long Timestamp { get; set; }
        }

        /// <summary>
        /// Two invitations are equal when their UserId matches, whatever their timestamps.
        /// </summary>
        class InvitationComparer : IEqualityComparer<Invitation>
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

        private readonly IJsonSerializer _serializer;

        private readonly ConfigFile _invitedFriendsStore;

        private readonly int _invitationDurationMinutes;
    }
}
