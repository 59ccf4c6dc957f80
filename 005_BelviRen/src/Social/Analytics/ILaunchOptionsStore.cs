/*
 * Saves, loads and cleans affiliate, campaign and tracker ids. TryLoad returns a bool and gives
 * the ids through out parameters.
 */
namespace BelviRen.Social.Analytics
{
	public interface ILaunchOptionsStore
	{
		void Save(string affiliateId, string campaignId, string trackerId);

		bool TryLoad(out string affiliateId, out string campaignId, out string trackerId);

		void Clean();
	}
}
