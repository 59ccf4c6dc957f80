using System;
using Pulse.Content;

namespace Pulse
{
    /// <summary>
    /// Disposable resource that a content manager may cache: it remembers what it was loaded as
    /// and tells its listeners when it is disposed, so the cache can drop it.
    /// </summary>
    public abstract class DisposableResource : Disposable
    {
        /// <summary>
        /// Set by the content manager that cached the resource.
        /// </summary>
        public ResourceInfo ResourceInfo;

        public event Action<DisposableResource> Disposed;

        /// <summary>
        /// Raises Disposed on an explicit dispose; derived classes release their own data first and
        /// call this last.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Disposed != null)
                Disposed(this);
        }
    }
}
