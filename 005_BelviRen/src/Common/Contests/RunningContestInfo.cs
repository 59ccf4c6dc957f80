/*
 * Wraps the server's details of a running contest together with the local time they were received.
 * EndTime adds the server's TimeMsToEnd to that time, so LeftTime turns negative once EndTime
 * passes, while Duration is fixed from ContestEnd minus ContestStart in milliseconds.
 */
using BelviRen.Network.Api.Contests.Dto;
using System;

namespace BelviRen.Common.Contests
{
    public class RunningContestInfo
    {
        private readonly TimeSpan _duration;

        public DateTime UpdateTime { get; private set; }
        public DetailedContestInfo Info { get; private set; }

        public RunningContestInfo(DateTime updateTime, DetailedContestInfo contestInfo)
        {
            UpdateTime = updateTime;
            Info = contestInfo;
            _duration = TimeSpan.FromMilliseconds(Info.ContestEnd - Info.ContestStart);
        }

        public long Id { get { return Info.Id; } }
        public TimeSpan LeftTime { get { return EndTime - DateTime.UtcNow; } }
        public string MainMachineId { get { return Info.Machines[0]; } }
        public TimeSpan Duration { get { return _duration; } }
        public DateTime EndTime { get { return UpdateTime.AddMilliseconds(Info.TimeMsToEnd); } }
    }
}
