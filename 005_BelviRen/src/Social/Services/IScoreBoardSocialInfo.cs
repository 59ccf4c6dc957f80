/*
 * Per-friend social state keyed by social id. The static using of Rival lets State and
 * BraggedState appear unqualified. A rival State, a BraggedState and an int count each have a
 * getter and a setter. Life sends are tracked with a long time value, and rewards are updated from
 * a string. It can also clean lives or rivals, remove one id's section, list rivals, and collect a
 * rival reward, with a RivalRewardCollected event.
 */
using System;
using System.Collections.Generic;

using BelviRen.Network.Utils;
using BelviRen.Common;
using static BelviRen.Common.Rival;

namespace BelviRen.Social.Services
{
    public interface IScoreBoardSocialInfo
    {
        event Action RivalRewardCollected;

        State GetRivalState(string socialId);

        BraggedState GetBraggedState(string socialId);

        int GetRivalStateCount(string socialId);

        void RemoveSection(string socialId);

        void SetRivalStateCount(string socialId, int value);

        void SetRivalState(string socialId, State value);

        void SetBraggedState(string socialId, BraggedState value);

        long GetLifeSendTime(string socialId);

        void UpdateRewards(string data);

        void TrackSendLife(string socialId);

        List<string> GetRivals();

        void CleanLives();

        void CleanRivals();

        void CollectRivalReward(string socialId, State state, int rivalStateCount);
    }
}
