/*
 * Keeps one set of affiliate, campaign and tracker ids in memory. Save overwrites them and marks
 * the store as filled, TryLoad returns them along with that flag, and Clean resets both.
 */
namespace BelviRen.Social.Analytics
{
	public class LaunchOptionsStore : ILaunchOptionsStore
	{
		bool _hasValue;
		string _affiliateId;
		string _campaignId;
		string _trackerId;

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
		    return _hasValue;
		}

        public void Clean()
        {
            _affiliateId = _campaignId = _trackerId = null;
            _hasValue = false;
        }
	}
}
