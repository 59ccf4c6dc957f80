/*
 * Currency conversion event: the source and target types and amounts, the conversion source, and
 * the player's level, lives, coins, diamonds and race id.
 */
namespace BelviRen.Social.Analytics.Models
{
    internal class ExchangeEventModel : ClientEventModel
    {
        public string ConversionId;
        public string ConvFromType;
        public int ConvFromAmount;
        public string ConvToType;
        public int ConvToAmount;
        public string ConversionSource;
        public int UserLevel;
        public int Lives;
        public int CoinsBalance;
        public int DiamondBalance;
        public string RaceId;
    }
}
