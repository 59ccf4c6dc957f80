/*
 * Loads content resources by type and name and caches them. Load wraps the type and name in a
 * ResourceInfo and checks the cache under a lock. On a miss it opens a stream through the abstract
 * OpenResourceStream and lets the type reader for that type build the object. Cacheable results
 * are stored once with a reference added; a DisposableResource also gets a Disposed handler that
 * drops its entry. When the graphics device raises DeviceReady, cached graphics resources are read
 * again into their existing objects. ContentManager takes streams and path operations from an
 * IStorage, holding a reference on it until disposal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse.Graphics;
using Pulse.Storage;

namespace Pulse.Content
{
	/// <summary>
	/// Content manager (Caching allowed and moved to private space)
	/// </summary>
	public abstract class AbstractContentManager : Disposable, IContentManager
	{
		/// <summary>
		/// Keys are matched through ResourceInfoComparer rather than default equality.
		/// </summary>
		readonly Dictionary<ResourceInfo, object> _loadedResources;

		readonly WeakEventHandler<IGraphicsDevice, AbstractContentManager> _gfxDeviceReadyHandler;

		/// <summary>
		/// Game
		/// </summary>
		public readonly Game Game;

		/// <summary>
		/// Content reader support
		/// </summary>
		public readonly ContentReaderSupport Support;

		/// <summary>
		/// Tag
		/// </summary>
		public object Tag;

		/// <summary>
		/// Creates an instance of ContentManager
		/// </summary>
		/// <param name="game">Current game</param>
		protected AbstractContentManager(Game game)
		{
			Support = new ContentReaderSupport(game, this, ContentTypeReaderManager.DefaultManager);
			Game = game;
			_loadedResources = new Dictionary<ResourceInfo, object>(new ResourceInfoComparer());
			// The handler calls OnGraphicsDeviceReady, and the unsubscribe action it is given
			// removes it from DeviceReady.
			_gfxDeviceReadyHandler = WeakEventHandler.Make(Game.GraphicsDevice, this,
			                                               c => c.OnGraphicsDeviceReady(),
			                                               (s, e) => { s.DeviceReady -= e; });
			Game.GraphicsDevice.DeviceReady += _gfxDeviceReadyHandler;
		}

		public virtual Stream OpenStream(string name)
		{
			return OpenResourceStream(name);
		}
		#region Load

		public T Load<T>(string name) where T : class
		{
			return Load(typeof (T), name) as T;
		}

		public T Load<T>(ResourceInfo resourceInfo) where T : class
		{
			return Load(resourceInfo) as T;
		}

		public virtual object Load(Type type, string name)
		{
			var info = new ResourceInfo(type, name);
			return Load(info);
		}

		public virtual object Load(ResourceInfo resourceInfo)
		{
			var result = LoadResource(resourceInfo);
			return result;
		}

		#endregion

		protected virtual object ReadResource(ResourceInfo info)
		{
			object result = null;
			var stream = OpenResourceStream(info.Name);

			// A missing stream yields a null result without calling any reader; an opened stream
			// is disposed after reading.
			if (stream != null)
			{
				using (stream)
				{
					result = ReadFromStream(stream, info);
				}
			}
			return result;
		}

		private object ReadFromStream(Stream stream, ResourceInfo info)
		{
			var reader = Support.TypeReaderManager.GetReader(info.Type);
			// A null target asks the reader for a new object, whereas OnGraphicsDeviceReady passes
			// the existing resource to be filled again.
			return reader.ReadObject(new TypeReaderContext(stream, info, Support), null);
		}

		private object LoadResource(ResourceInfo info)
		{
			object result = null;
			if (info != null)
			{
				// The lock is held only for the lookup, so reading happens unlocked and two
				// threads may read the same resource at once.
				lock (_loadedResources)
				{
					_loadedResources.TryGetValue(info, out result);
				}
				if (result == null)
				{
					result = ReadResource(info);
					// Results that may not be cached, and null results, are returned as they are
					// and never tracked.
					if (info.CachingAllowed && result != null)
					{
						lock (_loadedResources)
						{
							object cache;
							_loadedResources.TryGetValue(info, out cache);
							// Checking again under the lock handles another thread having cached
							// the same resource meanwhile. The new copy is then disposed through
							// ContextMarshaller on the game and the cached instance is returned,
							// so every caller shares one object.
							if (cache != null)
							{
								var disposable = result as IDisposable;
								if (disposable != null && !ReferenceEquals(disposable, cache))
									ContextMarshaller.MarshalAsync(Game, disposable.Dispose);

								result = cache;
							}
							else
							{
								var disposable = result as IDisposable;
								if (disposable != null)
								{
									// The cache takes its own reference on the resource.
									disposable.AddReference();

									// add flag for ResourceDispose check
									var resource = result as DisposableResource;
									if(resource != null)
									{
                                        // Storing the key on the resource lets ResourceDisposed
                                        // find and remove the entry.
                                        resource.ResourceInfo = info;
										resource.Disposed += ResourceDisposed;
									}
								}

								_loadedResources.Add(info, result);
							}
						}
					}
				}
			}
			return result;
		}

		void OnGraphicsDeviceReady()
		{
			lock (_loadedResources)
			{
				// Each cached graphics resource gets ContextReady and is then read again into the
				// same object; when no stream opens, it is left unread.
				foreach (var key in _loadedResources.Keys)
				{
					var gfxRes = _loadedResources[key] as GraphicsResource;
					if (gfxRes != null)
					{
						gfxRes.ContextReady();
						using (var stream = OpenStream(key.Name))
						{
							if (stream != null)
							{
								var reader = Support.TypeReaderManager.GetReader(key.Type);
								reader.ReadObject(new TypeReaderContext(stream, key, Support), gfxRes);
							}
						}
					}
				}
			}
		}

		void ResourceDisposed(DisposableResource res)
		{
			// The handler is removed first, then the entry is dropped under the lock.
			res.Disposed -= ResourceDisposed;

			lock (_loadedResources)
			{
				_loadedResources.Remove(res.ResourceInfo);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing is skipped when the game no longer has a graphics device.
				if(Game.GraphicsDevice != null)
					Game.GraphicsDevice.DeviceReady -= _gfxDeviceReadyHandler;
				
				UnLoad();
			}
		}

		public void UnLoad()
		{
			lock (_loadedResources)
			{
				foreach (var resObj in _loadedResources.Values)
				{
					var res = resObj as DisposableResource;
					if (res != null)
					{
						// The Disposed handler is detached before Dispose so that ResourceDisposed
						// does not remove entries while the dictionary is being enumerated.
						res.Disposed -= ResourceDisposed;
					}
					var disp = resObj as IDisposable;
					if (disp != null)
					{
						disp.Dispose();
					}
				}
				// The cache is emptied after every value has been disposed.
				_loadedResources.Clear();
			}
		}

		public override string ToString()
		{
			return Tag != null ? Tag.ToString() : string.Empty;
		}

		public abstract string GetDirectoryName(string path);
		public abstract string GetFileName(string path);
		public abstract string CombinePath(string path1, string path2);
		protected abstract Stream OpenResourceStream(string name);
	}

	/// <summary>
	/// Content manager
	/// </summary>
	public class ContentManager : AbstractContentManager
	{
		IStorage _storage;

		/// <summary>
		/// Creates an instance of ContentManager class
		/// </summary>
		/// <param name="game">Game class</param>
		/// <param name="storage">Storage instance</param>
		public ContentManager(Game game, IStorage storage)
			: base(game)
		{
			_storage = storage;
			// This reference is released in Dispose below.
			_storage.AddReference();
		}

		/// <summary>
		/// Game storage
		/// </summary>
		public IStorage Storage
		{
			get { return _storage; }
		}

		/// <summary>
		/// Creates an instance of ContentManager class which works with assets storage
		/// </summary>
		/// <param name="game">Game instance</param>
		public ContentManager(Game game) : this(game, game.Platform.FileSystem.AssetStorage)
		{
		}

		public override string GetDirectoryName(string path)
		{
			return _storage.GetDirectoryName(path);
		}
		public override string GetFileName(string path)
		{
			return _storage.GetFileName(path);
		}

		public override string CombinePath(string path1, string path2)
		{
			return _storage.CombinePath(path1, path2);
		}

		protected override Stream OpenResourceStream(string name)
		{
			return _storage.OpenStream(name);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The storage reference is released before the base class unloads cached
				// resources.
				_storage.Release();
				_storage = null;
			}

			base.Dispose(disposing);
		}
	}
}
