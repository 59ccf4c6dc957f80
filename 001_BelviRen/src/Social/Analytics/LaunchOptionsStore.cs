/*
 * Keeps one set of launch attribution values in memory. An extension method records a push
 * notification as the launch source.
 */
namespace BelviRen.Social.Analytics {
	public class LaunchOptionsStore : ILaunchOptionsStore
	{
		private bool _hasValue;
		private string _affiliateId;
		private string _campaignId;
		private string _trackerId;

		public void Save(string affiliateId, string campaignId, string trackerId)
		{
			_affiliateId = affiliateId;
			_campaignId = campaignId;
			_trackerId = trackerId;
			_hasValue = true;
		}

		public bool TryLoad(out string affiliateId, out string campaignId, out string trackerId)
		{
			affiliateId = _affiliateId;
			campaignId = _campaignId;
			trackerId = _trackerId;
			// The outs are always assigned; the result only says whether Save ran since the last
			// Clean, even if it saved nulls.
			return _hasValue;
		}

		public void Clean()
		{
			_affiliateId = _campaignId = _trackerId = null;
			_hasValue = false;
		}
	}

	public static class LaunchOptionsStoreEx {
		public static void StoreFromNotification(this ILaunchOptionsStore store, string pushType)
		{
			store.Save( "Internal", "PushNotification", pushType);
		}
	}
}
