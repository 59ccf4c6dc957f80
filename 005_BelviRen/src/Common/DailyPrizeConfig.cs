/*
 * Holds the daily prize table: entry i serves day i + 1 and gives that day's required keys and
 * reward amount, and the model and popup read it at index DayNumber - 1.
 */
namespace BelviRen.Common
{
    public class DailyPrizeConfig
    {
        public PrizeModel[] Prizes =
            {
            new PrizeModel { KeysCount = 1, Value = 100},
            new PrizeModel { KeysCount = 2, Value = 200},
            new PrizeModel { KeysCount = 3, Value = 300},
            new PrizeModel { KeysCount = 4, Value = 400},
            new PrizeModel { KeysCount = 5, Value = 5},
            new PrizeModel { KeysCount = 5, Value = 7},
            new PrizeModel { KeysCount = 5, Value = 10}
        };
    }

    public class PrizeModel
    {
        public int KeysCount;
        public int Value;
    }
}
