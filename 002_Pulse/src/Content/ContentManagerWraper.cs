/*
 * Wraps another content manager so that each name is first looked up relative to a base directory
 * and, when that lookup returns null, tried again as given. Path helpers, unloading and disposal
 * pass straight to the wrapped manager. The node reader uses this wrapper so that names inside a
 * scene resolve beside the scene file.
 */
using System;
using System.IO;

namespace Pulse.Content
{
	class ContentManagerWraper : IContentManager
	{
		private readonly IContentManager _contentManager;
		private readonly string _basePath;

		public ContentManagerWraper(IContentManager manager, string basePath)
		{
			_contentManager = manager;
			_basePath = basePath;
		}

		#region IContentManager
		public string GetDirectoryName(string path)
		{
			return _contentManager.GetDirectoryName(path);
		}

		public string GetFileName(string path)
		{
			return _contentManager.GetFileName(path);
		}

		public string CombinePath(string path1, string path2)
		{
			return _contentManager.CombinePath(path1, path2);
		}

		public System.IO.Stream OpenStream(string name)
		{
			// Example: with base "scenes" and name "tree.png", the wrapped manager's combination
			// of "scenes" and "tree.png" is tried first, then "tree.png" alone.
			var path = _contentManager.CombinePath(_basePath, name);
			return _contentManager.OpenStream(path) ?? _contentManager.OpenStream(name);
		}

		public T Load<T>(string name) where T : class
		{
			var path = _contentManager.CombinePath(_basePath, name);
			var result = _contentManager.Load<T>(path);
			if (result == null)
			{
				result = _contentManager.Load<T>(name);
			}
			return result;
		}

		public object Load(Type type, string name)
		{
			var path = _contentManager.CombinePath(_basePath, name);
			return _contentManager.Load(type, path) ?? _contentManager.Load(type, name);
		}

		public T Load<T>(ResourceInfo resourceInfo) where T : class
		{
			// Unlike the name overloads, this combines with System.IO.Path.Combine rather than the
			// wrapped manager's CombinePath, and builds a new resource info for the combined name
			// through NewInstance.
			var info = resourceInfo.NewInstance(Path.Combine(_basePath, resourceInfo.Name));
			var result = _contentManager.Load<T>(info);
			if (result == null)
			{
				result = _contentManager.Load<T>(resourceInfo);
			}
			return result;
		}

		public object Load(ResourceInfo resourceInfo)
		{
			var info = resourceInfo.NewInstance(Path.Combine(_basePath, resourceInfo.Name));
			return _contentManager.Load(info) ?? _contentManager.Load(resourceInfo);
		}

		public void UnLoad()
		{
			_contentManager.UnLoad();
		}

		/// <summary>
		/// Disposing the wrapper disposes the wrapped manager too, so a wrapper must not be
		/// disposed while that manager is still in use elsewhere.
		/// </summary>
		public void Dispose()
		{
			_contentManager.Dispose();
		}
		#endregion
	}
}
