/*
 * Hands out one monitor per file path so that code holding the returned disposable has that path
 * to itself. The dictionary of lock objects is guarded by its own lock, and Locker enters the
 * path's monitor and leaves it on Dispose.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Social.FileSystem
{
    public class FileSystemLock : IFileSystemLock
    {
        private readonly object _lockObject = new object();

        private readonly Dictionary<string, object> _lockObjects = new Dictionary<string, object>();

        /// <summary>
        /// Blocks until the path's monitor is free. The caller must dispose the result on the same
        /// thread, because Monitor.Exit requires the owning thread.
        /// </summary>
        public IDisposable Lock(IFile file)
        {
            return new Locker(GetLockObject(file));
        }

        private object GetLockObject(IFile file)
        {
            string path;

            // Lookup and insert happen under one lock, so two threads asking for a new path get
            // the same object.
            lock (_lockObject)
            {
                path = NormalizePath(file.Path);
                if (!_lockObjects.ContainsKey(path))
                {
                    _lockObjects[path] = new object();
                }

                return _lockObjects[path];
            }
        }

        /// <summary>
        /// Paths are compared exactly as given.
        /// </summary>
        private static string NormalizePath(string normalizePath)
        {
            return normalizePath;
        }

        private class Locker : IDisposable
        {
            private readonly object _lockObject;

            public Locker(object lockObject)
            {
                _lockObject = lockObject;
                // Monitor is reentrant, so the same thread can take the same path twice.
                System.Threading.Monitor.Enter(lockObject);
            }
            
            public void Dispose()
            {
                System.Threading.Monitor.Exit(_lockObject);
            }
        }
    }
}
