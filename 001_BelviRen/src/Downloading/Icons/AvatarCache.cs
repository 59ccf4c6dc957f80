/*
 * A download history kept in the settings store named "AvatarCache"; Clear empties every record in
 * it.
 */
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
	public class AvatarCache : DownloadHistory, IAvatarCache
	{
		public AvatarCache(ISettingsManager settingsManager) : base(settingsManager)
		{
		}

		protected override string SettingsStoreName
		{
			get { return "AvatarCache"; }
		}

		public void Clear()
		{
			HistoryStore.Clear();
		}
	}
}
