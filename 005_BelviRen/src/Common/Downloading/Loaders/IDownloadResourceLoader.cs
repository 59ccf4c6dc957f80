/*
 * Two contracts. The first is a content cache that opens content managers from a zip file or a
 * directory and releases them by path. The second turns a finished IDownloadTask into a texture, a
 * texture renderer node, a sprite node or a named scene node.
 */
using Pulse;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Scene;
using BelviRen.Downloading;

namespace BelviRen.Common.Downloading.Loaders
{
    public interface IContentCache
    {
        IContentManager GetContentManagerFromZip(string zipFile);
        IContentManager GetContentManager(string contentDir);
        void ReleaseContentManager(string contentPath);
    }

    public interface IDownloadResourceLoader
    {
        Texture2D LoadTexture(IDownloadTask download);
        Node LoadTextureRenderer(IDownloadTask download);
        Node LoadSprite(IDownloadTask download);

        Node LoadScene(IDownloadTask download, string sceneName);
    }
}
