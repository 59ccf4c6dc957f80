/*
 * A named job with settable last and next execution times; Update returns a bool.
 */
using System;

namespace BelviRen.Scheduler
{
    public interface IScheduledJob
    {
        string Name { get; }
        DateTime LastExecutionTime { get; set; }
        DateTime NextExecutionTime { get; set; }
        
        bool Update();
    }
}
