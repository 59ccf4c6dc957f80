/*
 * Keeps one stored record per download in the "CurrentDownloads" settings store, as a section
 * holding the URI, destination and last DownloadState. Every member runs under one lock, so the
 * three writes of a Put cannot interleave with a Get or a removal. Sections are named by the id's
 * "Type_Id" string, which GetAll parses back with DownloadId.FromString.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Downloading
{
	public class CurrentDownloadsList : IDownloadsList
	{
		private const string CurrentDownloads = "CurrentDownloads";
		private const string UriKey = "uri";
		private const string DestKey = "dest";
		private const string StateKey = "state";
		private readonly ISettingsStore _historyStore;
		private readonly object _syncLock = new object();

		public CurrentDownloadsList(ISettingsManager settingsManager)
		{
			_historyStore = settingsManager.GetSettingsStore(CurrentDownloads);
		}

		public void RemoveRecord(DownloadId downloadId)
		{
			lock (_syncLock)
			{
				if (ContainsRecord(downloadId))
				{
					_historyStore.RemoveSection(downloadId);
				}
			}
		}

		private bool ContainsRecord(DownloadId downloadId)
		{
			return _historyStore.SectionExists(downloadId);
		}

		/// <summary>
		/// Creates the section on first use and overwrites all three values on later calls, so the
		/// latest state wins.
		/// </summary>
		public void Put(DownloadId downloadId, IDownloadTask downloadTask, DownloadState state)
		{
			lock (_syncLock)
			{
				var section = _historyStore.GetOrAddSection(downloadId);
				using (ISectionEditor editor = section.GetEditor())
				{
					editor.Set(UriKey, downloadTask.Uri);
					editor.Set(DestKey, downloadTask.Destination);
					editor.Set(StateKey, state);
				}
			}
		}

		/// <summary>
		/// Returns false with a null task and Unknown state when no section exists; otherwise
		/// rebuilds a DownloadTask from the stored URI and destination.
		/// </summary>
		public bool Get(DownloadId downloadId, out IDownloadTask downloadTask, out DownloadState state)
		{
			lock (_syncLock)
			{
				if (!_historyStore.SectionExists(downloadId))
				{
					downloadTask = null;
					state = DownloadState.Unknown;
					return false;
				}
				var section = _historyStore.GetSection(downloadId);
				using (ISectionEditor editor = section.GetEditor())
				{
					downloadTask = new DownloadTask(downloadId, editor.Get(UriKey), editor.Get(DestKey));
					state = editor.Get<DownloadState>(StateKey);
				}
				return true;
			}
		}

		public IEnumerable<DownloadId> GetAll()
		{
			lock (_syncLock)
			{
				// A section name with no inner underscore, such as "abc" or "abc_", gives a null
				// id from FromString.
				return _historyStore.GetSections().Select(s => DownloadId.FromString(s.Name));
			}
		}
	}
}
