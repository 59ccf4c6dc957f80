/*
 * Stores download records as settings sections keyed by id, each holding a URI and destination but
 * no state, and rebuilds DownloadTask objects from them on read. Unlike CurrentDownloadsList it
 * takes no lock.
 */
using System.Collections.Generic;
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Downloading
{
	public class DownloadHistory : IDownloadHistory
	{
		protected const string UriKey = "uri";
		protected const string DestKey = "dest";

		protected readonly ISettingsStore HistoryStore;

		public DownloadHistory(ISettingsManager settingsManager)
		{
			HistoryStore = settingsManager.GetSettingsStore(SettingsStoreName);
		}

		/// <summary>
		/// The base constructor calls this, so an override runs before the subclass constructor
		/// body and must not rely on the subclass's fields.
		/// </summary>
		protected virtual string SettingsStoreName
		{
			get { return "DownloadHistory"; }
		}

		public void RemoveRecord(DownloadId downloadId)
		{
			if (ContainsRecord(downloadId))
			{
				HistoryStore.RemoveSection(downloadId);
			}
		}

		public bool ContainsRecord(DownloadId downloadId)
		{
			return HistoryStore.SectionExists(downloadId);
		}

		public void Put(DownloadId downloadId, IDownloadTask downloadTask)
		{
			var section = HistoryStore.GetOrAddSection(downloadId);
			using (ISectionEditor editor = section.GetEditor())
			{
				editor.Set(UriKey, downloadTask.Uri);
				editor.Set(DestKey, downloadTask.Destination);
			}
		}

		public IDownloadTask Get(DownloadId downloadId)
		{
			var section = HistoryStore.GetSection(downloadId);
			using (ISectionEditor editor = section.GetEditor())
			{
				return new DownloadTask(downloadId, editor.Get(UriKey), editor.Get(DestKey));
			}
		}

		/// <summary>
		/// Lazy iterator: each section is read only when the caller advances, and its editor is
		/// disposed before the next one is opened or when enumeration stops early.
		/// </summary>
		public IEnumerable<DownloadTask> ListRecords()
		{
			foreach (var section in HistoryStore.GetSections())
			{
				using (ISectionEditor editor = section.GetEditor())
				{
					var tempDownloading = new DownloadTask(DownloadId.FromString(section.Name), editor.Get(UriKey), editor.Get(DestKey));
					yield return tempDownloading;
				}
			}
		}
	}
}
