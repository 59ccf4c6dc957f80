/*
 * Takes an Exception to track. It returns nothing, so the caller gets no outcome.
 */
using System;

namespace BelviRen.Common.Portable.Social.Analytics
{
    public interface ISilentCrashTracker
    {
        void TrackException(Exception e);
    }
}
