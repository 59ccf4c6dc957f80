/*
 * Stores analytics events on disk and uploads them in bulk. TrackEvent formats each event on a
 * thread-pool task and writes the text to its own randomly named file in a cache folder under the
 * root directory. SendOutCache reads the cached files, deletes them and passes the texts to the
 * sender with a session token. If the upload fails, each text is written back with "online"
 * replaced by "offline", and the whole cache is wiped once it grows too large. Both public methods
 * return at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Network;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;
using IFile = BelviRen.Social.FileSystem.IFile;

namespace BelviRen.Social.Analytics
{
    public class ClientEventsTracker : IClientEventsTracker
	{
		private readonly SemaphoreSlim _lock = new SemaphoreSlim(1);

		private readonly ISilentCrashTracker _silentCrashTracker;
		private readonly ISessionHolder _sessionHolder;
	    private const long CacheSize = 1*1024*1024;
	    private const int MaxFilesCountInBatch = 20;
	    private const int MaxCachedFilesCount = 1000;
	    private readonly IDirectory _cacheDirectory;
	    private readonly IClientEventsSender _clientEventsSender;
	    private readonly Common.Social.Analytics.IClientEventFormatter _clientEventFormatter;

        public ClientEventsTracker(string cacheFolderName,
            IClientEventsSender clientEventsSender,
            Common.Social.Analytics.IClientEventFormatter clientEventFormatter, 
            ISessionHolder sessionHolder, ILocalFileSystem fileSystem, 
            ISilentCrashTracker silentCrashTracker)
        {
            _clientEventsSender = clientEventsSender;
            _clientEventFormatter = clientEventFormatter;
            _silentCrashTracker = silentCrashTracker;
            _sessionHolder = sessionHolder;
            var cacheDirectory = fileSystem.GetDirectory("$ROOT").GetDirectory(cacheFolderName);
            if (!cacheDirectory.Exists)
            {
                cacheDirectory.Create();
            }
            _cacheDirectory = cacheDirectory;
        }

        public void TrackEvent(IClientEvent clientEvent)
        {
            // The task is neither awaited nor stored, so the caller gets no signal when the file
            // is written or if formatting fails.
            Task.Run(async () => await ProcessEvent(clientEvent));
        }

        private async Task ProcessEvent(IClientEvent clientEvent)
        {
            AddToCache(_clientEventFormatter.Format(clientEvent));
        }

        private void AddToCache(string data)
	    {
	        var file = CreateNonExistingFileWithRandomName();

	        using (Stream stream = file.Open(OpenFileMode.Create, FileAccessMode.Write))
	        {
	            using (StreamWriter sw = new StreamWriter(stream))
	            {
                    sw.Write(data);
	            }
	        }
	    }

	    /// <summary>
	    /// Draws random names until it finds one that is not already present in the cache folder,
	    /// so a new event does not reuse an existing file's name.
	    /// </summary>
	    private IFile CreateNonExistingFileWithRandomName()
	    {
	        IFile file;
	        do
	        {
	            file = _cacheDirectory.GetFile(Path.GetRandomFileName());
	        }
	        while (file.Exists);
	        return file;
	    }

        public void SendOutCache(string sessionToken)
        {
            Task.Run(async () => await TrySendOutCache(sessionToken));
        }

        /// <summary>
        /// Runs two passes: the first only when more than 20 files are cached, the second always.
        /// With 25 files, the first pass sends all 25. If there is no internet those 25 are
        /// re-cached, and the second pass finds them and tries again. With 5 files, only the second
        /// pass sends.
        /// </summary>
        private async Task TrySendOutCache(string sessionToken)
        {
            await SendOutCacheWhen(fileCount => fileCount > MaxFilesCountInBatch, sessionToken);
            await SendOutCacheWhen(x => true, sessionToken);
        }

        private async Task SendOutCacheWhen(Predicate<int> predicate, string sessionToken)
        {
            var filesInCache = _cacheDirectory.GetFiles().ToList();
            if (predicate(filesInCache.Count()))
            {
				// A read failure is held back, so the cache is still cleared and any collected
				// texts are still sent before the exception is rethrown.
				Exception exception = null;
                var events = new List<string>();
                try
                {
                    events.AddRange(filesInCache.Select(Read));
                }
                catch(Exception ex)
                {
                    exception = ex;
                }

				// Files are deleted before the upload. Texts survive a failed upload only because
				// ReCacheDataThatWasNotSent writes them back.
				ClearCache(filesInCache);
                if (events.Count > 0)
                {
                    await TrySendData(events, sessionToken);
                }

				if (exception != null)
				{
					throw exception;
				}
            }
        }

        private string Read(IFile file)
        {
            using (Stream stream = file.Open(OpenFileMode.Open, FileAccessMode.Read))
            {
                using (StreamReader sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        private void ClearCache(IEnumerable<IFile> filesInCache)
        {
            foreach (var file in filesInCache)
            {
                if (file.Exists)
                {
                    file.Delete();
                }
            }
        }

        /// <summary>
        /// NoInternetException is absorbed after re-caching; any other failure is re-cached and
        /// then rethrown.
        /// </summary>
        private async Task TrySendData(List<string> events, string sessionToken)
		{
            try
            {
                await _clientEventsSender.UploadEvents(events, sessionToken);
            }
            catch (NoInternetException)
            {
                ReCacheDataThatWasNotSent(events);
            }
            catch (Exception)
            {
                ReCacheDataThatWasNotSent(events);
                throw;
            }
		}

        private void ReCacheDataThatWasNotSent(IEnumerable<string> events)
        {
            foreach (var item in events)
            {
                // Replace works on the whole formatted text, so every occurrence of "online"
                // becomes "offline", not only the session state.
                AddToCache(item.Replace("online", "offline"));
            }
            var files = _cacheDirectory.GetFiles().ToList();
            var cacheSize = files.Sum(file => file.Size);
            // The limit is 1,048,576 bytes summed over all cached files, including the ones just
            // written. Going over that or over 1000 files deletes the entire cache.
            if (cacheSize > CacheSize || files.Count() > MaxCachedFilesCount)
            {
                ClearCache(files);
            }
        }
    }
}
