/*
 * Tracks progress through a cycle of daily prizes: keys are counted for the current day, and when
 * they reach the day's requirement NeedCollect is set, which blocks further changes until
 * CollectPrize clears it. Update compares the calendar day with LastUpdateTime. If exactly one day
 * has passed on a completed day, it moves to the next day, wrapping after day 7; any other gap of
 * one or more days resets to day 1.
 */
using System;

namespace BelviRen.Common {
    public class DailyPrizeModel {
        readonly DailyPrizeConfig _config;
        /// <summary>
        /// Starts with an empty handler, so Invoke needs no null check.
        /// </summary>
        public event Action KeysChanged = () => { };

        public int DayNumber = 1;
        public int CollectedKeysCount;
        public DateTime LastUpdateTime = DateTime.MinValue;
        public bool NeedCollect = false;

        public DailyPrizeModel(DailyPrizeConfig config) {
            _config = config;
        }

        public void IncreaseKeysCount() {
            if (NeedCollect) {
                return;
            }

            // When a day has passed, Update moves LastUpdateTime to now and makes ElapsedDays 0,
            // so the recursive call adds the key to the new day and stops there.
            if (ElapsedDays == 0 && !IsCompleted) {
                CollectedKeysCount++;
                NeedCollect |= IsCompleted;
                KeysChanged.Invoke();
            } else if (ElapsedDays > 0) {
                Update();
                IncreaseKeysCount();
            }
        }

        public void CollectPrize() {
            if (!NeedCollect) {
                return;
            }

            NeedCollect = false;
        }

        public void Update() {            
            if (NeedCollect) {
                return;
            }

            if (ElapsedDays == 1) {
                if (IsCompleted) {
                    ToNextDay();
                } else {
                    Reset();
                }
            } else if (ElapsedDays > 1) {
                Reset();
            }
        }

        /// <summary>
        /// The bounds check comes first so KeysForCurrentDay never indexes past the prize list.
        /// </summary>
        public bool IsCompleted => DayNumber - 1 < _config.Prizes.Length && CollectedKeysCount >= KeysForCurrentDay;

        /// <summary>
        /// DayNumber is 1-based, so day 3 reads Prizes[2].
        /// </summary>
        public int KeysForCurrentDay => _config.Prizes[DayNumber - 1].KeysCount;

        int ElapsedDays {
            get {
                int current = DateTime.Now.DayOfYear;
                int last = LastUpdateTime.DayOfYear;
                int diff = current - last;
                // Compares only day-of-year values and wraps negative differences by the length of
                // the last update's year; from 31 Dec 2023 (day 365) to 1 Jan 2024 (day 1), -364 +
                // 365 = 1.
                int yearLength = DateTime.IsLeapYear(LastUpdateTime.Year) ? 366 : 365;

                return diff >= 0 ? diff : (diff + yearLength);
            }
        }

        void ToNextDay() {
            CollectedKeysCount = 0;
            NeedCollect = false;
            DayNumber++;

            if (DayNumber > 7) {
                DayNumber = 1;
            }

            LastUpdateTime = DateTime.Now;
        }

        void Reset() {
            DayNumber = 1;
            CollectedKeysCount = 0;
            NeedCollect = false;
            LastUpdateTime = DateTime.Now;
        }
    }
}
