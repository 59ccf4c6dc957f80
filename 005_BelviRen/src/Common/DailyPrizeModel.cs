/*
 * Tracks a seven-day key streak on the local clock. Keys are counted for the current day, and a
 * full day sets NeedCollect until the prize is claimed. Update either advances to the next day or
 * restarts at day one, depending on how many calendar days have passed since LastUpdateTime.
 */
using System;
using BelviRen.Notifications;
using BelviRen.Play.Configs;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Common
{
    public class DailyPrizeModel
    {
        private readonly DailyPrizeConfig _config;

        public int DayNumber = 1;
        public DateTime LastUpdateTime = DateTime.MinValue;

        public event Action KeysChanged = () => {};

        public int CollectedKeysCount;

        /// <summary>
        /// Set once all of the day's keys are in; while it is true, both IncreaseKeysCount and
        /// Update return without changing anything.
        /// </summary>
        public bool NeedCollect;

        public DailyPrizeModel(DailyPrizeConfig config)
        {
            _config = config;
        }

        public void IncreaseKeysCount()
        {
            if (NeedCollect)
                return;
            if (ElapsedDays == 0 && !IsCompleted)
            {
                ++CollectedKeysCount;
                NeedCollect |= IsCompleted;
                KeysChanged();
            }
            else if(ElapsedDays > 0)
            {
                // Update always sets LastUpdateTime to now when a day or more has passed and
                // NeedCollect is false, so the repeated call lands in the first branch.
                Update();
                IncreaseKeysCount();
            }
        }
        
        public void CollectPrize()
        {
            if (!NeedCollect)
                return;
            NeedCollect = false;
        }

        public void Update()
        {
            if(NeedCollect)
                return;
            // Exactly one day later, a finished day moves the streak on and an unfinished one
            // restarts it; any longer gap also restarts it.
            if(ElapsedDays == 1)
            {
                if (IsCompleted)
                    ToNextDay();
                else
                    Reset();
            }
            else if(ElapsedDays > 1)
            {
                Reset();
            }
        }

        public bool IsCompleted
        {
            get { return _config.Prizes.Length > DayNumber - 1 ? CollectedKeysCount >= KeysForCurrentDay : false; }
        }

        public int KeysForCurrentDay
        {
            get { return _config.Prizes[DayNumber - 1].KeysCount; }
        }

        private int ElapsedDays
        {
            get
            {
                var number = DateTime.Now.DayOfYear;
                var offset = number - LastUpdateTime.DayOfYear;
                var leapOffset = DateTime.IsLeapYear(LastUpdateTime.Year) ? 366 : 365;
                // Wraps across a year end: with the last update on day 365 of a non-leap year and
                // today on day 2, the result is -363 + 365 = 2.
                return offset < 0 ? offset + leapOffset : offset;
            }
        }

        private void ToNextDay()
        {
            CollectedKeysCount = 0;
            NeedCollect = false;
            ++DayNumber;
            
            // After day 7 the streak wraps back to day 1.
            if (DayNumber > 7)
                DayNumber = 1;

            LastUpdateTime = DateTime.Now;
        }

        private void Reset()
        {
            DayNumber = 1;
            CollectedKeysCount = 0;
            NeedCollect = false;
            LastUpdateTime = DateTime.Now;
        }
    }
}
