/*
 * Serialized payload of ExchangeEvent: what was converted from and to, in what amounts and from
 * which source, plus balances and level.
 */
namespace BelviRen.Social.Analytics.Models
{
	class ExchangeEventModel : BaseClientEventModel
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
	}

	
}
