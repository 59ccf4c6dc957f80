/*
 * Relays a RunningContestsTracker's start, finish, abort and timer events to its own subscribers
 * and caches the running contest info between them. Start caches the tracker's contest info. Stop
 * and ForceStop clear that info and the opponents data, and mark the contest finished. Setting
 * RaceStarted to true takes a snapshot that RunningContestInfo serves during a race. The first
 * OpponentsAndPrize that contains the current user ends the initial-setting phase.
 */
namespace BelviRen.Common.Contests
{
    using System;
    using System.Linq;
    using Network.Api.Contests.Dto;
    using Network.Utils;
    using Social;
    using BelviRen.Social.Services;

    public class ContestsInfoHolder : IContestsInfoHolder
    {
        private readonly RunningContestsTracker _runningTracker;
        private bool _isInitialSetting = true;
        private RunningContestInfo _contestInfo;
        private RunningContestInfo _currentRaceContestInfo;
        private OpponentsAndPrize _opponentsAndPrize;
        private bool _isRaceStarted;
        private bool _isContestFinished;

        /// <summary>
        /// Every event starts with an empty handler, so Invoke needs no null check when nothing has
        /// subscribed.
        /// </summary>
        public event Action<TimeSpan> OnContestTimerTick = _ => { };
        public event Action<TimeSpan> OnNextContestTimerTick = _ => { };
        public event Action<long?, int> InitialSetСompleted = (_, __) => { };
        public event Action ContestStarted = () => { };
        public event Action ContestStopping = () => { };
        public event Action ContestFinished = () => { };

        /// <summary>
        /// Subscribes at construction and never unsubscribes, so the tracker keeps a reference to
        /// this holder for as long as the tracker lives.
        /// </summary>
        public ContestsInfoHolder(RunningContestsTracker runningTracker)
        {
            _runningTracker = runningTracker;

            _runningTracker.ContestStarted += Start;
            _runningTracker.ContestFinished += Stop;
            _runningTracker.ContestAborted += () =>
            {
                ForceStop();
            };
            _runningTracker.OnContestTimerTick += OnTimerTick;
            _runningTracker.OnNextContestTimerTick += OnNextTimerTick;
        }

        public bool IsInitialSetting
        {
            get { return _isInitialSetting; }
            set { _isInitialSetting = value; }
        }

        public GetContestResultAndWinners ContestWinners { get; set; }

        public OpponentsAndPrize OpponentsAndPrize
        {
            get { return _opponentsAndPrize; }

            set
            {
                _opponentsAndPrize = value;

                // Completes the initial setting at most once: only while the flag is still true
                // and the current user's id is among the opponents, then passes the contest id and
                // that user's score.
                if (_isInitialSetting && value != null && value.Opponents != null)
                {
                    if (value.Opponents.Any(u => u.UserId == UserInfoHolder.UserId))
                    {
                        _isInitialSetting = false;
                        InitialSetСompleted.Invoke(value.ContestId, value.Opponents.First(u => u.UserId == UserInfoHolder.UserId).Scores);
                    }
                }
            }
        }

        public RunningContestInfo RunningContestInfo
        {
            get
            {
                // In the lobby the live info is returned; during a race the snapshot from
                // RaceStarted is returned, or null once the contest finishes.
                if (!_isRaceStarted)
                    return _contestInfo;

                return !_isContestFinished
                    ? _currentRaceContestInfo
                    : null;
            }
        }

        public bool IsContestRunningAndInitialized()
        {
            return RunningContestInfo != null && !_isInitialSetting && !_isContestFinished;
        }

        public RunningContestInfo LobbyRunningContestInfo
        {
            get { return _contestInfo; }
        }

        public bool RaceStarted
        {
            set
            {
                if (value)
                {
                    // Copies the lobby reference, so Stop clearing _contestInfo mid-race does not
                    // null the race view; the finished flag handles that instead.
                    _currentRaceContestInfo = _contestInfo;
                }
                else
                {
                    // Ending the race clears the finished flag, so IsContestRunningAndInitialized
                    // does not keep reporting the last contest as finished.
                    _isContestFinished = false;
                }

                _isRaceStarted = value;
            }
        }

        public NextContestInfo GetNextContestInfo()
        {
            return _runningTracker.GetNextContestInfo();
        }

        public void Init()
        {
            _runningTracker.Init();
        }

        private void OnNextTimerTick(TimeSpan time)
        {
            OnNextContestTimerTick.Invoke(time);
        }

        private void OnTimerTick(TimeSpan time)
        {
            OnContestTimerTick.Invoke(time);
        }

        private void Start()
        {
            // A contest that starts mid-race leaves the finished flag alone, so a race whose
            // contest already stopped keeps returning null.
            if (!_isRaceStarted)
            {
                _isContestFinished = false;
            }

            _contestInfo = _runningTracker.GetRunningContestInfo();
            ContestStarted.Invoke();
        }

        private void ForceStop()
        {
            _isContestFinished = true;
            _contestInfo = null;
            _opponentsAndPrize = null;
            ContestFinished.Invoke();
        }

        private void Stop()
        {
            // ContestStopping fires before the state is cleared, so its handlers can still read
            // the contest info; ForceStop skips this event.
            ContestStopping.Invoke();
            _isContestFinished = true;
            _contestInfo = null;
            _opponentsAndPrize = null;
            ContestFinished.Invoke();
        }
    }
}
