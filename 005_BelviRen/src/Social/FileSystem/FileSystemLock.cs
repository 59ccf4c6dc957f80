/*
 * Gives each file path its own monitor, so callers can serialize work on one file inside a using
 * block. Lock gets or creates the lock object for the path under a shared guard. Locker then
 * enters that monitor, and its Dispose exits it, so Dispose has to run on the thread that called
 * Lock.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace BelviRen.Social.FileSystem
{
    public class FileSystemLock : IFileSystemLock
    {
        private readonly object _lockObject = new object();
        private readonly Dictionary<string, object> _lockObjects = new Dictionary<string, object>();

        public IDisposable Lock(IFile file)
        {
            return new Locker(GetLockObject(file));
        }

        private object GetLockObject(IFile file)
        {
            // The shared guard stops two threads from creating different lock objects for the same
            // path.
            lock (_lockObject)
            {
                var normalizedPath = NormalizePath(file.Path);

                if (!_lockObjects.ContainsKey(normalizedPath))
                {
                    _lockObjects[normalizedPath] = new object();
                }

                return _lockObjects[normalizedPath];
            }
        }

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
                Monitor.Enter(lockObject);
            }

            public void Dispose()
            {
                Monitor.Exit(_lockObject);
            }
        }
    }
}
