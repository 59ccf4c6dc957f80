using System;

namespace Pulse {
	
	/// <summary>
	/// Provides a simple interface for managed resource handling
	/// </summary>
	public abstract class Disposable : IDisposable {
		
		/// <summary>
		/// Set only by the public Dispose, after Dispose(true) returns, so further calls do
		/// nothing. The finalizer never sets it.
		/// </summary>
		private bool _disposed;

		/// <summary>
		/// Override this to define your actual disposal behavior.
		/// CAUTION: this function May or may not be called from within the
		/// GarbageCollector thread. If called from within the GarbageCollector
		/// thread, disposing not-managed items may cause crash. 
		/// </summary>
		/// <param name="disposing">
		/// When true the function was called from outside the garbage collector
		/// thread and users can safely dispose otherwise managed resources from
		/// within the function. if False, you should only delete native, none 
		/// managed resources.
		/// </param>
		protected abstract void Dispose(bool disposing);
		
		protected Disposable() {
		}
		
		/// <summary>
		/// Runs only if Dispose() was never called, because that call suppresses finalization. Here
		/// Dispose(bool) gets false and should free only unmanaged resources.
		/// </summary>
		~Disposable() {
			// call dispose but tell it that its being called without dispose.
			// Do not dispose things that cannot be disposed without dispose!
			Dispose(false);
		}
		
		/// <summary>
		/// TRUE when the object has already been disposed off.
		/// </summary>
		public bool IsDisposed { get { return _disposed; } }

		/// <summary>
		/// <see cref="IDisposable.Dispose"/>
		/// </summary>
		public void Dispose () {
			// do nothing if already disposed
			if (_disposed == false) {
				// tell the garbagecollector not to call this object to save power
				GC.SuppressFinalize(this);
				// dispose any managed resources associated with this object
				Dispose(true);
				// remember we have been disposed
				_disposed = true;
			}
		}
		
	}
	
}
