/*
 * Persists affiliate, campaign and tracker ids; TryLoad uses the bool-plus-out-parameters pattern,
 * and Clean clears them.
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
