/*
 * Buffers analytics events on disk and uploads them in batches. TrackEvent serializes an event on
 * the caller's thread, then a pool task writes it to its own file and, once more than 20 files
 * exist, reads them all, deletes them and posts them as one batch with the current session token.
 * SendOutCache forces the same flush whatever the count. A failed upload writes the events back
 * marked offline. All cache work runs under one static lock, and caught failures go to the silent
 * crash tracker.
 */
namespace BelviRen.Social.Analytics {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading.Tasks;
	using Newtonsoft.Json;
	using BelviRen.Social.Analytics.Events;
	using BelviRen.Social.FileSystem;
	using BelviRen.Common.Portable.Social.Analytics;
	using BelviRen.Network;
	using BelviRen.Social.Services;

	internal class ClientEventsTracker : IClientEventsTracker
	{
		/// <summary>
		/// These limits are checked only after a failed upload, and exceeding either wipes every
		/// cached file.
		/// </summary>
		private const long CacheSize = 1048576; // 1 MB
		/// <summary>
		/// A flush from TrackEvent starts only when the file count exceeds this, so at 21 files.
		/// </summary>
		private const int MaxFilesCountInBatch = 20;
		private const int MaxCachedFilesCount = 1000;

		/// <summary>
		/// Static, so every tracker instance in the process shares it, serializing writes, flushes
		/// and re-caching.
		/// </summary>
		private static readonly object CacheLock = new object();
		private readonly ClientEventsSender _clientEventsSender;
		private readonly ISilentCrashTracker _silentCrashTracker;
		private readonly ISessionHolder _sessionHolder;
		private readonly IDirectory _cacheDirectory;
		private readonly IJsonSerializer _serializer;

		public ClientEventsTracker(IJsonSerializer serializer, ISessionHolder sessionHolder, ILocalFileSystem fileSystem, ClientEventsSender clientEventsSender, ISilentCrashTracker silentCrashTracker)
		{
			var root = fileSystem.GetDirectory("$ROOT");

			_cacheDirectory = root.GetDirectory("ClientEvetsCache");
			if (!_cacheDirectory.Exists)
				_cacheDirectory.Create();

			_clientEventsSender = clientEventsSender;
			_silentCrashTracker = silentCrashTracker;
			_sessionHolder = sessionHolder;
			_serializer = serializer;
		}

		public void TrackEvent(IClientEvent clientEvent)
		{
			var model = clientEvent.GetModel();
			var eventData = _serializer.SerializeWithCamelCase(model);
			var data = new ClientEventDataRequest
				   {
					   EventType = clientEvent.EventType,
					   EventData = eventData
				   };

			// Fire-and-forget; the model and its profile balances were already captured above,
			// before the background work starts.
			Task.Run(() => ProcessEvent(data));
		}

		private void ProcessEvent(ClientEventDataRequest data)
		{
			try
			{
				lock (CacheLock)
				{
					AddToCache(data);
					SendOutCacheWhen(fileCount => fileCount > MaxFilesCountInBatch, _sessionHolder.SessionToken);
				}
			}
			catch (Exception exp)
			{
				_silentCrashTracker.TrackException(exp);
			}
		}

		private void AddToCache(ClientEventDataRequest data)
		{
			var file = CreateNonExistingFileWithRandomName();
			// Disposing the writer also closes this stream.
			var stream = file.Open(OpenFileMode.Create, FileAccessMode.Write);
			using (var sw = new StreamWriter(stream))
			{
				var serializeData = _serializer.SerializeWithCamelCase(data);
				sw.Write(serializeData);
			}
		}

		private IFile CreateNonExistingFileWithRandomName()
		{
			IFile file;
			do
			{
				// Retries with new random names until one is unused in the cache directory.
				file = _cacheDirectory.GetFile(Path.GetRandomFileName());
			} while (file.Exists);
			return file;
		}

		public void SendOutCache(string sessionToken)
		{
			Task.Run(() => TrySendOutCache(sessionToken));
		}

		private void TrySendOutCache(string sessionToken)
		{
			try
			{
				lock (CacheLock)
				{
					SendOutCacheWhen(x => true, sessionToken);
				}
			}
			catch (Exception exp)
			{
				_silentCrashTracker.TrackException(exp);
			}
		}

		private void SendOutCacheWhen(Predicate<int> predicate, string sessionToken)
		{
			var eventDataRequests = new List<ClientEventDataRequest>();

			var files = _cacheDirectory.GetFiles().ToList();
			// Files are listed once, so the delete below removes exactly the files read here,
			// including ones that failed to parse.
			if (!predicate(files.Count())) return;

			foreach (var file in files)
			{
				var fileStream = file.Open(OpenFileMode.Open, FileAccessMode.Read);
				using (var reader = new StreamReader(fileStream))
				{
					// Unparsable JSON is skipped and its file is still deleted; other read errors
					// escape to the caller's catch before any file is deleted.
					try
					{
						var eventString = reader.ReadToEnd();
						var request = ParseCachedEvent(eventString);
						if (request != null)
							eventDataRequests.Add(request);
					}
					catch (JsonException) { /* NOP */ }
				}
			}
			// Files are removed before sending; if the upload fails, the events are rewritten as
			// new files instead.
			ClearCache(files);

			TrySendData(CreateJsonBatch(eventDataRequests, sessionToken));
		}

		private ClientEventDataRequest ParseCachedEvent(string data)
		{
			var request = _serializer.Deserialize<ClientEventDataRequest>(data);
			// Falls back to the batch format and keeps only its first event.
			if (request == null || request.EventData == null)
				request = _serializer.Deserialize<ClientEventRequest>(data)?.Events?.FirstOrDefault();
			return request;
		}

		private void ClearCache(IEnumerable<IFile> filesInCache)
		{
			foreach (var file in filesInCache)
			{
				if (file.Exists)
					file.Delete();
			}
		}

		private void TrySendData(ClientEventRequest request)
		{
			try
			{
				// Blocks the pool thread while the lock is held, so other events wait for the
				// upload to finish.
				_clientEventsSender.UploadEvents(request).Wait();
			}
			catch (Exception)
			{
				ReCacheDataThatWasNotSent(request.Events);
			}
		}

		private void ReCacheDataThatWasNotSent(IEnumerable<ClientEventDataRequest> eventDataRequests)
		{
			foreach (var eventDataRequest in eventDataRequests)
			{
				// Plain text replacement over the JSON string, so SessionState "online" becomes
				// "offline", as does any other "online" in the data.
				eventDataRequest.EventData = eventDataRequest.EventData.Replace("online", "offline");
				AddToCache(eventDataRequest);
			}

			var filesInCache = _cacheDirectory.GetFiles().ToList();
			var cacheSize = filesInCache.Sum(file => file.Size);
			// Example: 1,001 files, or 1,048,577 bytes in total, clears everything, including the
			// events just re-cached.
			if (cacheSize > CacheSize || filesInCache.Count() > MaxCachedFilesCount)
				ClearCache(filesInCache);
		}

		private ClientEventRequest CreateJsonBatch(List<ClientEventDataRequest> eventDataRequests, string session)
		{
			return new ClientEventRequest
				   {
					   Session = session,
					   Events = eventDataRequests
				   };
		}

		public void Dispose()
		{
		}
	}
}
