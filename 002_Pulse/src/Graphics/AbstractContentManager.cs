/*
 * Caches graphics resources keyed by their description, so each distinct description yields one
 * shared resource. GetResource looks the description up under a read lock. On a miss it runs the
 * subclass's CreateResource through ContextMarshaller.Marshal with the stored thread environment,
 * then inserts the result under a write lock. Dispose disposes every cached resource.
 */
using System;
using System.Collections.Generic;
using System.Threading;


namespace Pulse.Graphics
{
    public abstract class AbstractContentManager<TResource, TDescription> : Disposable
        where TResource : class, IDisposable
        where TDescription : IGraphicsResourceDescription
    {
        private readonly IThreadEnvironment _threadEnvironment;
        private readonly ReaderWriterLockSlim _readWriteLock;
        /// <summary>
        /// Keys are compared with TDescription's own equality and hash code, so equal descriptions
        /// share one resource.
        /// </summary>
        protected readonly Dictionary<TDescription, TResource> Resources;

        public readonly IGraphicsDevice Device;


        protected AbstractContentManager(IThreadEnvironment threadEnvironment, IGraphicsDevice device)
        {
            Device = device;
            _threadEnvironment = threadEnvironment;
            _readWriteLock = new ReaderWriterLockSlim();
            Resources = new Dictionary<TDescription, TResource>();
        }

        public TResource GetResource(TDescription description)
        {
            TResource resource;
            _readWriteLock.EnterReadLock();
            Resources.TryGetValue(description, out resource);
            _readWriteLock.ExitReadLock();

            // Because TResource is a reference type, a miss leaves resource null, and that null is
            // what triggers creation.
            if (resource == null)
            {
                ContextMarshaller.Marshal(_threadEnvironment, () =>
                    {
                        resource = CreateResource(description);

                        // If CreateResource returns null, nothing is cached and GetResource
                        // returns null, so the next call for that description tries to create it
                        // again.
                        if (resource != null)
                        {
                            _readWriteLock.EnterWriteLock();
                            try
                            {
                                // Two callers missing the same description can both get here; the
                                // resource cached first is kept and the other one is disposed.
                                TResource existing;
                                if (Resources.TryGetValue(description, out existing))
                                {
                                    resource.Dispose();
                                    resource = existing;
                                }
                                else
                                    Resources.Add(description, resource);
                            }
                            finally
                            {
                                _readWriteLock.ExitWriteLock();
                            }
                        }
                    });
            }

            return resource;
        }

        protected abstract TResource CreateResource(TDescription description);

        protected override void Dispose(bool disposing)
        {
            // Only the disposing path releases resources; a finalizer call does nothing here.
            if (!disposing) return;
            foreach (var v in Resources.Values)
                v.Dispose();
        }
    }
}
