// Stands in for com.chartboost.sdk.Model.CBError of the Chartboost SDK: why an ad did not load.
namespace Com.Chartboost.Sdk.Model
{
	public sealed class CBError
	{
		public enum CBImpressionError
		{
			NoAdFound
		}
	}
}
