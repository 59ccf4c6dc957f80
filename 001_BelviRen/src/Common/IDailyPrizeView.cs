/*
 * View contract for the daily prize: day number, total and collected key counts, and a countdown.
 */
using System;

namespace BelviRen.Common
{
    public interface IDailyPrizeView
    {
        void SetViewState(int dayNumber, int allKeysCount, int collectedKeysCount);
        void SetTimerValue(TimeSpan time);
    }
}
