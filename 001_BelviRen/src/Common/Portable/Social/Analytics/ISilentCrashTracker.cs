/*
 * Records one exception asynchronously and returns a Task for the tracking work.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public interface ISilentCrashTracker
    {
        Task TrackException(Exception e);
    }
}
