/*
 * Holds a fixed table of seven daily prizes, each pairing a key count with a value: the first four
 * grow together from 1 to 4 keys, and the last three all need five keys.
 */
namespace BelviRen.Common
{
    public class DailyPrizeConfig
    {
        public PrizeModel[] Prizes = {
            new PrizeModel { KeysCount = 1, Value = 100 },
            new PrizeModel { KeysCount = 2, Value = 200 },
            new PrizeModel { KeysCount = 3, Value = 300 },
            new PrizeModel { KeysCount = 4, Value = 400 },
            new PrizeModel { KeysCount = 5, Value = 5 },
            new PrizeModel { KeysCount = 5, Value = 7 },
            new PrizeModel { KeysCount = 5, Value = 10 } };
    }

    public class PrizeModel
    {
        public int KeysCount;
        public int Value;
    }
}
