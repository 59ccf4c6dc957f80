/*
 * Builds a content manager backed by zip archives chosen by the device language, with English as
 * the fallback.
 */
using MetroLog;
using Pulse;
using Pulse.Content;
using Pulse.Storage;
using BelviRen.Menu;
using BelviRen.Social.Services;

namespace BelviRen
{
	public class ResourceProvider
	{
		private readonly string _language;

		public ResourceProvider(IDeviceInfoProvider deviceInfoProvider)
		{
			_language = deviceInfoProvider.Language;
		}

		private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("ResourceProvider");

		public HierarchicContentManager BuildContentManager(Game game, string id, string path, string fileName)
		{
			// For any language other than "en", the localized archive is added first, and the
			// English archive is added after it in every case. Each archive path is the language
			// code followed by path and fileName.
			var resources = new HierarchicZipStorage("");
			if (_language != "en")
			{
				resources.Add(game.Platform.FileSystem.AssetStorage.CreateZipArchive(_language + path + fileName, false));
			}

			resources.Add(game.Platform.FileSystem.AssetStorage.CreateZipArchive("en" + path + fileName, false));

			var contentManager = new HierarchicContentManager(id, game, resources);
			Log.Info("ContentManager created : " + path + fileName);

			return contentManager;
		}
	}
}
