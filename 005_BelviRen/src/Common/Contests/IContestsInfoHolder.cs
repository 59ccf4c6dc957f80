/*
 * Interface for contest state: the running contest, the lobby and next contest info, winners and
 * opponent data. It raises events for the current and next contest timer ticks, for initial setup
 * completion, and for a contest starting, stopping and finishing.
 */
using System;
using BelviRen.Common.Contests;
using BelviRen.Network.Api.Contests.Dto;

namespace BelviRen.Common.Contests
{
    public interface IContestsInfoHolder
    {
        event Action<TimeSpan> OnContestTimerTick;
        event Action<TimeSpan> OnNextContestTimerTick;
        event Action<long?, int> InitialSetСompleted;
        event Action ContestStarted;
        event Action ContestStopping;
        event Action ContestFinished;

        bool IsInitialSetting { get; set; }
        GetContestResultAndWinners ContestWinners { get; set; }
        OpponentsAndPrize OpponentsAndPrize { get; set; }
        RunningContestInfo RunningContestInfo { get; }
        RunningContestInfo LobbyRunningContestInfo { get; }

        /// <summary>
        /// Write-only, so implementations receive the race state but expose no getter for it.
        /// </summary>
        bool RaceStarted { set; }

        bool IsContestRunningAndInitialized();
        NextContestInfo GetNextContestInfo();

        void Init();
    }
}
