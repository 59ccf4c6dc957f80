/*
 * Shares reference-counted content managers between callers, keyed by the path string each was
 * requested with. A manager is backed by a directory or by a zip archive and is created on first
 * request. Each Get call adds one reference. ReleaseContentManager drops one on the game's context
 * and disposes and evicts the manager when the count reaches zero, so every Get needs a matching
 * release. Dispose tears down all managers whatever references remain, and a single lock on the
 * dictionary guards creation, lookup and eviction.
 */
using System;
using Pulse;
using System.IO;
using Pulse.Content;
using Pulse.Storage;
using System.Threading;
using System.Collections.Generic;
using BelviRen.Social.Utils;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Common.Downloading.Loaders
{
    public class ContentCache : IDisposable, IContentCache
    {
        private readonly Game _game;
        private readonly ILocalFileSystem _localFileSystem;
        /// <summary>
        /// Directory and zip managers share this map, so the key is the exact string passed in, and
        /// a release must use the same string the Get used.
        /// </summary>
        private readonly Dictionary<string, ReferencedContent> _contentCache = new Dictionary<string, ReferencedContent>();

        public ContentCache(Game game, ILocalFileSystem localFileSystem)
        {
            _game = game;
            _localFileSystem = localFileSystem;
        }

        public IContentManager GetContentManagerFromZip(string zipFile)
        {
            lock (_contentCache)
            {
                if (!_contentCache.ContainsKey(zipFile))
                {
                    var zipStorage = CreateZipStorage(zipFile);

                    var content = new HierarchicContentManager(Path.GetFileName(zipFile), _game, zipStorage);
                    // A new entry starts at zero references; the AddRef below makes it one for
                    // this first caller.
                    _contentCache[zipFile] = new ReferencedContent(content);
                }
                
                var refContent = _contentCache[zipFile];
                refContent.AddRef();
                return refContent.Content;
            }
        }

        private ZipStorage CreateZipStorage(string zipFile)
        {
            // For "$CACHE/PO/7.zip" the file storage is rooted at "$CACHE/PO" after
            // SubstituteVars, and the archive opened inside it is "7.zip".
            var storage = Pulse.StorageExtension.CreateZipArchive(new FileStorage(_localFileSystem.SubstituteVars(Path.GetDirectoryName(zipFile))), Path.GetFileName(zipFile), false);
            var zipStorage = new ZipStorage(storage, string.Empty);
            return zipStorage;
        }

        public void ReleaseContentManager(string contentPath)
        {
            // The release runs later on the game's context, so a Get that takes the lock before it
            // still finds the entry and keeps it alive.
            ContextMarshaller.MarshalAsync(_game, () =>
            {
                lock (_contentCache)
                {
                    ReferencedContent refContent;
                    if (_contentCache.TryGetValue(contentPath, out refContent))
                    {
                        var refCount = refContent.Release();
                        // Unknown paths are ignored. A count at or below zero evicts: two Gets and
                        // two releases go 2, 1, 0, and the manager is disposed on the second
                        // release.
                        if (refCount <= 0)
                        {
                            _contentCache.Remove(contentPath);
                            refContent.Content.Dispose();
                        }
                    }
                }
            });
        }

        public IContentManager GetContentManager(string contentDir)
        {
            lock (_contentCache)
            {
                if (!_contentCache.ContainsKey(contentDir))
                {
                    var content = new ContentManager(_game, new FileStorage(_localFileSystem.SubstituteVars(contentDir)));
                    _contentCache[contentDir] = new ReferencedContent(content);
                }
                
                var refContent = _contentCache[contentDir];
                refContent.AddRef();
                return refContent.Content;
            }
        }
        
        public virtual void Dispose()
        {
            // Disposes every cached manager even if callers still hold references, then empties
            // the map.
            ContextMarshaller.Marshal(_game, () =>
            {
                lock (_contentCache)
                {
                    foreach (var proxy in _contentCache.Values)
                    {
                        proxy.Content.Dispose();
                    }
                    _contentCache.Clear();
                }
            });
        }

        private class ReferencedContent
        {
            public ReferencedContent(IContentManager content)
            {
                Content = content;
                RefCount = 0;
            }
            
            public IContentManager Content { get; private set; }
            
            private int _refCount;
            public int RefCount 
            {
                get { return _refCount; }
                private set { _refCount = value; }
            }

            public int AddRef()
            {
                return Interlocked.Increment(ref _refCount);
            }

            public int Release()
            {
                return Interlocked.Decrement(ref _refCount);
            }
        }
    }
}
