/*
 * Holds the schedule of the next contest and turns the server's start time into a local end time.
 * The gap of NextStart minus serverTime is taken as milliseconds and added to the caller's
 * currentTime, so LeftTime counts down against UtcNow.
 */
using BelviRen.Network.Api.Contests.Dto;
using System;

namespace BelviRen.Common.Contests
{
    public class NextContestInfo
    {
        private readonly long _timeMsToEnd;
        private readonly DateTime _currentTime;        

        private readonly ContestScheduleResult _result;

        public NextContestInfo(DateTime currentTime, long serverTime, ContestScheduleResult result)
        {
            _currentTime = currentTime;
            _result = result;
            _timeMsToEnd = _result.NextStart - serverTime;
        }

        public long Id { get { return _result.Id; } }
        public long RunningTime { get { return _result.NextStart; } }
        public TimeSpan LeftTime { get { return EndTime - DateTime.UtcNow; } }
        public DateTime EndTime { get { return _currentTime.AddMilliseconds(_timeMsToEnd); } }
    }
}
