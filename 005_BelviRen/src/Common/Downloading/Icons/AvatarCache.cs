/*
 * Stores avatar download records through the inherited download history under its own settings
 * store name, and can wipe all of them at once.
 */
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Social.Services;

namespace BelviRen.Common.Downloading.Icons
{
    public class AvatarCache : DownloadHistory, IAvatarCache
    {
        public AvatarCache(ISettingsManager settingsManager) :base(settingsManager)
        {
        }

        protected override string SettingsStoreName
        {
            get
            {
                return "AvatarCache";
            }
        }

        /// <summary>
        /// Only the stored records are dropped; no downloaded file is deleted here.
        /// </summary>
        public void Clear()
        {
            HistoryStore.Clear();
        }
    }
}
