using System.Collections.Generic;
using BelviRen.Common.Rival;

namespace BelviRen.Social.Services
{
    /// <summary>
    /// Per-user rival and brag states, each keyed by social id, with send-life times and rival
    /// lists.
    /// </summary>
    public interface IScoreBoardSocialInfo
    {
        /// <summary>
        /// Возвращает состояние по отношению к пользователю
        /// </summary>
        State GetRivalState(string socialId);

        /// <summary>
        /// Возвращает состояние по отношению к пользователю
        /// </summary>
        BraggedState GetBraggedState(string socialId);

        /// <summary>
        /// Возвращает состояние по отношению к пользователю
        /// </summary>
        int GetRivalStateCount(string socialId);

        /// <summary>
        /// Drops everything stored for one social id, not a single value.
        /// </summary>
        void RemoveSection(string socialId);

        /// <summary>
        /// Устанавливает состояние по отношению к пользователю
        /// </summary>
        void SetRivalStateCount(string socialId, int value);

        /// <summary>
        /// Устанавливает состояние по отношению к пользователю
        /// </summary>
        void SetRivalState(string socialId, State value);

        /// <summary>
        /// Устанавливает состояние по отношению к пользователю
        /// </summary>
        void SetBraggedState(string socialId, BraggedState value);

        /// <summary>
        /// Time of the last life sent to this user, recorded by TrackSendLife.
        /// </summary>
        long GetLifeSendTime(string socialId);

        void UpdateRewards(string data);

        void TrackSendLife(string socialId);

        List<string> GetRivals();

        /// <summary>
        /// Clears stored rival data for every user at once.
        /// </summary>
        void CleanRivals();
    }
}
