/*
 * Keeps one record per download in a persistent settings store. Each DownloadId maps to a section
 * holding the task's uri and destination, which Get and ListRecords turn back into DownloadTask
 * objects. Put, Get, RemoveRecord and ListRecords share one lock object.
 */
using System;
using System.Collections.Generic;
using BelviRen.Social.Services;
using BelviRen.Social.Settings;
using BelviRen.Social.Utils;

namespace BelviRen.Downloading
{
    /// <summary>
    /// Сохраняет историю загрузок на долгосрочное время.
    /// </summary>
    public class DownloadHistory : IDownloadHistory
    {
        protected const string UriKey = "uri";
        protected const string DestKey = "dest";

        protected readonly ISettingsStore HistoryStore;
        private object _syncLock = new object();

        public DownloadHistory(ISettingsManager settingsManager)
        {
            HistoryStore = settingsManager.GetSettingsStore(SettingsStoreName);
        }

        /// <summary>
        /// Read once in the constructor; a subclass can override it to keep its records in a
        /// different store.
        /// </summary>
        protected virtual string SettingsStoreName
        {
            get
            {
                return "DownloadHistory";
            }
        }

        public void RemoveRecord(DownloadId downloadId)
        {
            lock (_syncLock)
            {
                // Removing an id that has no record does nothing.
                if (ContainsRecord(downloadId))
                {
                    HistoryStore.RemoveSection(downloadId);
                }
            }
        }

        public bool ContainsRecord(DownloadId downloadId)
        {
            return HistoryStore.SectionExists(downloadId);
        }

        public void Put(DownloadId downloadId, IDownloadTask downloadTask)
        {
            lock (_syncLock)
            {
                // Putting an id that already exists reuses its section and sets both keys again.
                var section = HistoryStore.GetOrAddSection(downloadId);
                using (var editor = section.GetEditor())
                {
                    editor.Set(UriKey, downloadTask.Uri);
                    editor.Set(DestKey, downloadTask.Destination);
                }
            }
        }

        public IDownloadTask Get(DownloadId downloadId)
        {
            lock (_syncLock)
            {
                var section = HistoryStore.GetSection(downloadId);
                using (var editor = section.GetEditor())
                {
                    return new DownloadTask(downloadId, editor.Get(UriKey), editor.Get(DestKey));
                }
            }
        }

        public IEnumerable<DownloadTask> ListRecords()
        {
            lock (_syncLock)
            {
                // As an iterator, this holds the lock while the caller enumerates and releases it
                // when enumeration ends or the enumerator is disposed.
                foreach (var section in HistoryStore.GetSections())
                {
                    using (var editor = section.GetEditor())
                    {
                        yield return new DownloadTask(DownloadId.FromString(section.Name), editor.Get(UriKey), editor.Get(DestKey));
                    }
                }
            }
        }
    }
}
