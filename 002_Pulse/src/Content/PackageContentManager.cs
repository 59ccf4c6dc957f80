/*
 * Serves content out of a package. For the types in a static table it reads the stored resource
 * from the package and, where needed, builds the runtime object from it; every other type goes to
 * the base manager's reading, whose streams are opened from the package. The manager holds a
 * reference on the package from construction until Dispose(true). Path helpers use System.IO.Path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse.BitmapFont;
using Pulse.Graphics;
using Pulse.Resource.Mesh;
using Pulse.Resource.Package;
using Pulse.Resource.SceneBin;
using Pulse.Resource.SkinnedMesh;
using Pulse.Resource.Sprite;
using Pulse.Scene;
using Pulse.Scene.BinBuilders;
using Pulse.Text;

namespace Pulse.Content
{
	public class PackageContentManager : AbstractContentManager
	{
		public readonly Package Package;
		/// <summary>
		/// Shared by all instances; each entry receives the manager so it can reach that instance's
		/// package and support services.
		/// </summary>
		private static readonly Dictionary<Type, Func<ResourceInfo, PackageContentManager, object>> Funcs = CreateFuncs();

		public PackageContentManager(Game game, Package package)
			: base(game)
		{
			Package = package;
			// Paired with the Release call in Dispose(true).
			Package.AddReference();
		}

		private static Dictionary<Type, Func<ResourceInfo, PackageContentManager, object>> CreateFuncs()
		{
			return new Dictionary<Type, Func<ResourceInfo, PackageContentManager, object>>
			{
				{ typeof(SpriteFrameSheet), ReadSpriteSheet }, { typeof(BitmapGlyphMap), ReadGlyphMap },
				{ typeof(AbstractGlyphMap), ReadGlyphMap }, { typeof(Node), ReadScene },
				{ typeof(Mesh), ReadMesh }, { typeof(SkinnedMesh), ReadSkinnedMesh },
				{ typeof(PolylineSheet), ReadPolylineSheet }
			};
		}

		private static Object ReadPolylineSheet(ResourceInfo info, PackageContentManager manager)
		{
			return manager.Package.ReadResource<PolylineSheet>(info.Name);
		}

		private static Object ReadMesh(ResourceInfo info, PackageContentManager manager)
		{
			return manager.Package.ReadResource<Mesh>(info.Name);
		}

		private static Object ReadSkinnedMesh(ResourceInfo info, PackageContentManager manager)
		{
			return manager.Package.ReadResource<SkinnedMesh>(info.Name);
		}

		private static Object ReadSpriteSheet(ResourceInfo info, PackageContentManager manager)
		{
			var resource = manager.Package.ReadResource<SpriteResource>(info.Name);
			// Textures referenced by the sheet are loaded through the support object's content
			// manager, not read directly from the package.
			return SpriteFrameSheetReader.BuildType(resource, manager.Support.ContentManager);
		}

		private static Object ReadGlyphMap(ResourceInfo info, PackageContentManager manager)
		{
			var resource = manager.Package.ReadResource<BitmapFontResource>(info.Name);
			return GlyphMapReader.BuildType(resource, manager.Support.ContentManager);
		}

		private static object ReadScene(ResourceInfo info, PackageContentManager manager)
		{
			var resource = manager.Package.ReadResource<SceneResource>(info.Name);
			if (resource != null)
			{
				var builder = new SceneBuilder(manager.Game, manager.Support.ContentManager);
				// Caching is disabled only when a scene resource was found, as in the file-based
				// node reader.
				info.DisableCaching();
				return builder.BuildScene(resource);
			}
			return null;
		}

		/// <summary>
		/// Types absent from the table, such as Texture2D and byte[], go to the base
		/// implementation.
		/// </summary>
		protected override object ReadResource(ResourceInfo info)
		{
			Func<ResourceInfo, PackageContentManager, object> func;
			if (Funcs.TryGetValue(info.Type, out func))
			{
				return func(info, this);
			}
			return base.ReadResource(info);
		}

		public override string GetDirectoryName(string path)
		{
			return Path.GetDirectoryName(path);
		}

		public override string GetFileName(string path)
		{
			return Path.GetFileName(path);
		}

		public override string CombinePath(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}

		/// <summary>
		/// Names are passed to the package unchanged.
		/// </summary>
		protected override Stream OpenResourceStream(string name)
		{
			return Package.ReadResource<Stream>(name);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Package.Release();
			}
			base.Dispose(disposing);
		}
	}
}
