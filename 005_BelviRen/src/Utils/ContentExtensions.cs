/*
 * Finds a content manager by a slash-separated path of child Ids and attaches a zip-backed content
 * manager beneath it.
 */
using System.IO;
using Pulse;
using Pulse.Content;
using Pulse.Storage;
using Pulse.Utils;
using System.Linq;
using Pulse.Zip;

namespace BelviRen.Utils
{
    public static class ContentExtensions
    {
        public static IHierarchicContentManager GetByPath(this Pulse.Content.IHierarchicContentManager root, string path)
        {
            var parts = path.Split('/');

            // The fold walks every part, the last one included. So "a/b" goes root, then a, then
            // b, and the result is null if any step is missing. After that, a child of that node
            // that is also named "b" is preferred over the node itself.
            var parent = parts.Aggregate(root, (current, part) => current != null ? current.GetById(part) : null);

            if (parent == null)
                return null;

            var child = parent.GetById(parts.Last());

            if (child != null)
                return child;

            return parent;
        }

        public static void PatchContentManager(this IHierarchicContentManager root, Game game, IFileStorage storage, string path)
        {
            var manager = GetByPath(root, path);



            if (manager == null)
                return;



            var fileName = Path.GetFileName(path);
            var dir = Path.GetDirectoryName(path);

            // For "a/b.zip" the archive b.zip is opened from the sub storage "a", and its manager
            // gets the Id "b.zip".
            var substorage = storage.CreateSubStorage(dir);

            var zip = new ZipStorage(substorage.CreateZipArchive(fileName), string.Empty);

            var fixupContent = new HierarchicContentManager(fileName, game, zip);

            manager.AddChild(fixupContent);
        }
    }
}
