/*
 * Turns downloaded files into engine objects through the shared content cache. A single file loads
 * from a manager keyed by its directory, and a zip archive loads from a manager keyed by the
 * archive path. The scene, sprite and texture-renderer loads attach a dispose action that releases
 * the key they acquired, so the cached manager lives as long as the node.
 */
namespace BelviRen.Common.Downloading.Loaders
{
    using System;
    using System.IO;
    using Pulse;
    using Pulse.Graphics;
    using BelviRen.Downloading;
	using Pulse.Scene;
    using Pulse.Components;
    using BelviRen.Utils;
    using BelviRen.Social.Utils;

    public class DownloadResourceLoader : IDownloadResourceLoader
	{
		private readonly Game _game;
        private readonly IContentCache _contentCache;

		public DownloadResourceLoader(Game game, IContentCache contentCache)
		{
            _game = game;
            _contentCache = contentCache;
		}

	    public Texture2D LoadTexture(IDownloadTask download)
	    {
	        // For Destination "$CACHE/InApp/5.png" the resource is "5.png" and the manager is
	        // keyed by "$CACHE/InApp".
	        string resource = GetResourceName(download.Destination);
            var content = _contentCache.GetContentManager(Path.GetDirectoryName(download.Destination));
            return content.Load<Texture2D>(resource);
	    }

		public Node LoadTextureRenderer(IDownloadTask download)
        {
			string resource = GetResourceName(download.Destination);
            var content = _contentCache.GetContentManager(Path.GetDirectoryName(download.Destination));
            var textures = new TextureNode(_game, content);
            textures.TextureRenderer.StretchMode = Pulse.Renderers.StretchMode.UniformToFill;
            textures.TextureRenderer.StretchDirection = Pulse.Renderers.StretchDirection.DownOnly;
			textures.TextureName = resource;
            textures.Initialize();

			// Initialize is what loads the texture. A null texture means the file could not be
			// used, and the caller receives null instead of an empty node.
			if (textures.TextureRenderer.Texture == null)
            {
				textures.Dispose();
                return null;
            }

			textures.AddOwnerhip(new DisposeAction(() =>
			{
				_contentCache.ReleaseContentManager(Path.GetDirectoryName(download.Destination));
			}));
			
			return textures;
		}

		public Node LoadScene(IDownloadTask download, string sceneName)
		{
            // The archive path itself is the key, matching the release below; the scene name is a
            // path inside the archive.
            var content = _contentCache.GetContentManagerFromZip(download.Destination);
            var node = content.Load<Node>(sceneName);
            if (node == null)
            {
                throw new Exception("Error loading node from scene");
            }
			node.AddOwnerhip(new DisposeAction(() =>
			{
				_contentCache.ReleaseContentManager(download.Destination);
			}));
			return node;
		}

        public Node LoadSprite(IDownloadTask download)
		{
            string resource = GetResourceName(download.Destination);
            var content = _contentCache.GetContentManager(Path.GetDirectoryName(download.Destination));
            var sprite = new SpriteNode(_game, content) { SpriteName = resource };
            // The release uses the directory, the same key used when acquiring the manager above.
            sprite.AddOwnerhip(new DisposeAction(() =>
            {
                _contentCache.ReleaseContentManager( Path.GetDirectoryName(download.Destination));
            }));
            return sprite;
        }

		protected string GetResourceName(string destination)
		{
			return Path.GetFileName(destination);
		}
	}
}
