/*
 * View contract for the daily prize: day number, key progress and a countdown timer.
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
