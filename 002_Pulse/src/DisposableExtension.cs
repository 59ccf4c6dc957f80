/*
 * Counts references to disposable objects and disposes an object once its count falls to zero or
 * below. AddReference and Release change the count under a lock on the shared table. Reference and
 * ReferenceGroup add one reference per object when built and release it when disposed, so each of
 * them must be disposed exactly once to keep counts balanced. DisposableSource turns a delegate
 * into an IDisposable.
 */
using System;
using System.Runtime.CompilerServices;

namespace Pulse
{
    internal class RefCount
    {
        public int ReferenceCount;
    }

    public static class DisposableExtension
    {
        /// <summary>
        /// ConditionalWeakTable does not keep its keys alive, so an object that is collected
        /// without being released loses its count entry along with it.
        /// </summary>
        private static readonly ConditionalWeakTable<IDisposable, RefCount> RefCounts = new ConditionalWeakTable<IDisposable, RefCount>();

        public static int ReferenceCount(this IDisposable disposable)
        {
            // Null or untracked objects report a count of 0.
            var session = 0;
            if (disposable != null)
            {
                lock (RefCounts)
                {
                    RefCount rc;
                    RefCounts.TryGetValue(disposable, out rc);

                    if (rc != null)
                        session = rc.ReferenceCount;
                }
            }
            return session;
        }

        public static void AddReference(this IDisposable disposable)
        {
            if(disposable != null)
            {
                lock (RefCounts)
                {
                    RefCount rc = RefCounts.GetOrCreateValue(disposable);
                    rc.ReferenceCount += 1;
                }
            }
        }

        /// <summary>
        /// A count of 2 needs two Release calls before Dispose runs. Releasing an object that was
        /// never added creates a count of 0, which drops to -1 and disposes it at once.
        /// </summary>
        public static void Release(this IDisposable disposable)
        {
            if (disposable != null)
            {
                lock (RefCounts)
                {
                    RefCount rc = RefCounts.GetOrCreateValue(disposable);
                    --rc.ReferenceCount;

                    if (rc.ReferenceCount <= 0)
                    {
                        // The entry goes before Dispose runs, so a later AddReference on the same
                        // object starts again from 0.
                        RefCounts.Remove(disposable);
                        disposable.Dispose();
                    }
                }
            }
        }

        public static IDisposable KeepReferences(IDisposable obj)
        {
            return new Reference(obj);
        }

        public static IDisposable KeepReferences(params IDisposable[] objects)
        {
            return new ReferenceGroup(objects);
        }
    }

    /// <summary>
    /// A null obj is accepted, since both extension calls do nothing for null.
    /// </summary>
    public sealed class Reference : IDisposable
    {
        private readonly IDisposable _obj;

        public Reference(IDisposable obj)
        {
            _obj = obj;
            _obj.AddReference();
        }

        public void Dispose()
        {
            _obj.Release();
        }
    }

    public sealed class ReferenceGroup : IDisposable
    {
        private readonly System.Collections.Generic.IEnumerable<IDisposable> _objects;

        public ReferenceGroup(System.Collections.Generic.IEnumerable<IDisposable> objects)
        {
            _objects = objects;
            foreach(IDisposable obj in _objects)
                obj.AddReference();
        }

        public void Dispose()
        {
            foreach(IDisposable obj in _objects)
                obj.Release();
        }
    }

    /// <summary>
    /// Runs the given action each time Dispose is called.
    /// </summary>
    public sealed class DisposableSource : IDisposable
    {
        private readonly Action _action;

        public DisposableSource(Action action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            _action = action;
        }

        public void Dispose()
        {
            _action();
        }
    }
}
