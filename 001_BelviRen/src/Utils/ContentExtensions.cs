/*
 * Finds content managers by a slash-separated path and attaches a zip archive as an extra child
 * content manager at such a path.
 */
using System.IO;
using System.Linq;
using Pulse;
using Pulse.Content;
using Pulse.Storage;

namespace BelviRen.Utils
{
	public static class ContentExtensions
	{
		public static IHierarchicContentManager GetByPath(this IHierarchicContentManager root, string path)
		{
			var parts = path.Split('/');

			// Walks every part from the root, stopping at null. For "a/b" this reaches root, then
			// a, then b. It then looks for a further child named "b" and falls back to the node it
			// reached.
			var parent = parts.Aggregate(root, (current, part) => current != null ? current.GetById(part) : null);

			if (parent != null)
			{
				var res1 = parent.GetById(parts.Last()) ?? parent;
				return res1;
			}

			return null;
		}

		public static void PatchContentManager(this IHierarchicContentManager root, Game game, IFileStorage storage, string path)
		{
			var manager = GetByPath(root, path);

			if (manager == null)
			{
				return;
			}

			// For "ui/atlas", the archive "atlas" is opened from sub-storage "ui", and the new
			// manager is also named "atlas".
			var name = Path.GetFileName(path);
			var dirPath = Path.GetDirectoryName(path);

			var subDir = storage.CreateSubStorage(dirPath);
			var subZip = new ZipStorage(subDir.CreateZipArchive(name, false), "");
			var patchManager = new HierarchicContentManager(name, game, subZip);

			manager.AddChild(patchManager);
		}
	}
}
