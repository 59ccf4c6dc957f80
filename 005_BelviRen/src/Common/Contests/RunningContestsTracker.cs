/*
 * Polls for contests on a repeating game timer and raises events as a contest starts, ticks,
 * finishes or is aborted. Each tick first checks the isContestsEnabled client property, then
 * counts down a known running contest. Only when no contest is running and the known next start
 * has passed does it fetch the schedule and the running contest from the server. The _updating
 * flag keeps overlapping ticks from starting a second fetch while the awaits are pending.
 * GetRunningContestInfo and GetNextContestInfo expose only entries whose time has not run out.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Operations.Contests;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Pulse;
using BelviRen.Play.Configs;
using BelviRen.Network.Utils;

namespace BelviRen.Common.Contests
{
    public class RunningContestsTracker
    {
        private readonly IOperationExecutor _operationExecutor;
        private readonly GameTimer _gameTimer;
        private readonly ContestsConfig _contestsConfig;
        private readonly IClientProperties _clientProperties;
        private readonly Game _game;
        private RunningContestInfo _contestsInfo;
        private NextContestInfo _nextContestInfo;
        private bool _updating;        
        private bool _isContestsEnabled;
        /// <summary>
        /// Both flags stay false until PropertiesUpdated fires, so ticks before then take the
        /// disabled path.
        /// </summary>
        private bool _isNextContestsUIEnabled;
        
        public Action ContestStarted = () => { };
        public Action ContestFinished = () => { };
        public Action ContestAborted = () => { };
        public Action<TimeSpan> OnContestTimerTick = delegate { };
        public Action<TimeSpan> OnNextContestTimerTick = delegate { };

        public RunningContestsTracker(IOperationExecutor operationExecutor, IClientProperties clientProperties, ConfigProvider configProvider, Game game)
        {
            _clientProperties = clientProperties;
            _game = game;
            _operationExecutor = operationExecutor;
            _contestsConfig = configProvider.Get<ContestsConfig>(KnownConfigs.Contests.GetDescription());
            // The timer is stopped right away; ticks begin only after Init starts it.
            _gameTimer = new GameTimer(0, 1000);

            clientProperties.PropertiesUpdated += OnPropertiesUpdated;
            _gameTimer.Elapsed += OnContestTimerElapsed;
            _gameTimer.Stop();            
        }

        private void OnPropertiesUpdated()
        {
            _isContestsEnabled = _clientProperties.Get<bool>("isContestsEnabled", false);
            _isNextContestsUIEnabled = _clientProperties.Get<bool>("isNextContestsUIEnabled", false);
        }

        public void Init()
        {
            _gameTimer.Start(); 
        }

        private async void OnContestTimerElapsed()
        {
            if(!_isContestsEnabled)
            {
                // ContestAborted fires only when a running contest was known at the moment
                // contests were switched off.
                if (_contestsInfo != null)
                {
                    ContestAborted();
                }
                
                _contestsInfo = null;
                _nextContestInfo = null;

                return;
            }

            // Skipped while a fetch is pending or before a user id is known, so no request goes
            // out without a user.
            if (_updating || string.IsNullOrEmpty(UserInfoHolder.UserId)) return;
            
            if (_contestsInfo != null)
            {
                // A finished contest is dropped here, which lets NeedUpdateByPeriod ask the server
                // again on this same tick.
                if (_contestsInfo.LeftTime.TotalSeconds <= 0)
                {
                    ContestFinished();
                    _contestsInfo = null;
                }
                else
                {
                    OnContestTimerTick(_contestsInfo.LeftTime);
                }                
            }

            if (NeedUpdateByPeriod())
            {
                _updating = true;

                // Cleared before the awaits so GetNextContestInfo returns null while fetching; the
                // two requests run one after the other.
                _nextContestInfo = null;
                var newContestInfo = await GetContestSchedule();
                var newRunningContestInfo = await GetRunningContest();

                _nextContestInfo = newContestInfo;                

                _contestsInfo = newRunningContestInfo;

                if (newRunningContestInfo != null)
                {
                    // Raised on every successful fetch of a running contest, and a fetch happens
                    // only when no contest was known before.
                    ContestStarted();
                }

                _updating = false;
            }

            var nextContestInfo = GetNextContestInfo();
            if (nextContestInfo != null)
            {                   
                OnNextContestTimerTick(nextContestInfo.LeftTime);
            }            
        }

        private bool NeedUpdateByPeriod()
        {
            return
                (_contestsInfo == null)
                && (_nextContestInfo == null || _nextContestInfo.LeftTime.TotalMilliseconds <= 0);
        }

        private async Task<NextContestInfo> GetContestSchedule()
        {
            var task = _operationExecutor.StartOperation<GetContestsScheduleOperation, NextContestInfo>();                      

            var contestsInfoResult = await task.ConfigureAwait(false);
            if(contestsInfoResult!=null)
            {
                return contestsInfoResult;
            }

            var scheduleResult = new ContestScheduleResult();
            scheduleResult.Id = -1;
            // When the schedule request yields nothing, a placeholder with Id -1 due
            // ContestGetRunningContestsPeriod seconds ahead makes the tracker retry after that
            // period. The negative Id keeps GetNextContestInfo from exposing it.
            scheduleResult.NextStart = DateTimeEx.DateTimeToUnixTimestamp(DateTime.UtcNow.AddSeconds(_contestsConfig.ContestGetRunningContestsPeriod));
            
            return new NextContestInfo(DateTime.UtcNow, DateTimeEx.DateTimeToUnixTimestamp(DateTime.UtcNow), scheduleResult);
        }

        private async Task<RunningContestInfo> GetRunningContest()
        {
            var task = _operationExecutor.StartOperation<GetRunningContestsOperation, RunningContestInfo>();            

            var runningContestInfoResult = await task.ConfigureAwait(false);
            // A contest that has already ended by the time the reply arrives is treated as none.
            if(runningContestInfoResult != null && runningContestInfoResult.LeftTime.TotalSeconds > 0)
            {
                return runningContestInfoResult;
            }
            else
            {
                return null;
            }
        }

        public RunningContestInfo GetRunningContestInfo()
        {
            if(_contestsInfo!=null)
            {
                if(_contestsInfo.LeftTime.TotalSeconds>0)
                {
                    return _contestsInfo;
                }
            }

            return null;
        }

        public NextContestInfo GetNextContestInfo()
        {
            if(_isNextContestsUIEnabled && _nextContestInfo != null)
            {
                // Requires the UI flag, time still left and a positive Id, which filters out the
                // -1 placeholder.
                if (_nextContestInfo.LeftTime.TotalMilliseconds > 0 && _nextContestInfo.Id > 0)
                {
                    return _nextContestInfo;
                }
            }

            return null;            
        }
    }
}
