/*
 * Builds content managers over a layered binary package: one for the device language, then one for
 * the "en" default locale. The language is read once, when the provider is constructed. Each
 * BuildContentManager call opens fresh asset streams from locale-prefixed directories and stacks
 * them in a HierarchicBinaryPackage.
 */
#region Using Directives

using System.Diagnostics.CodeAnalysis;
using MetroLog;
using Pulse;
using Pulse.Resource;
using Pulse.Resource.Package;
using BelviRen.Common.Utils;
using BelviRen.Social.Services;

#endregion

namespace BelviRen
{
    public class ResourceProvider
    {
        private const string DefaultLocale = "en";

        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("ResourceProvider", null);

        private readonly string _language;
        
        public ResourceProvider(IDeviceInfoProvider deviceInfoProvider)
        {
            _language = deviceInfoProvider.Language;
        }

        public HierarchicPackageContentManager BuildContentManager(Game game, string id, string path, string fileName)
        {
            var package = new HierarchicBinaryPackage();

            // When the device language is already "en", the localized layer is skipped so the same
            // file is not opened twice. Otherwise it goes in ahead of the default. The locale is
            // joined to the path with no separator, so "de" and "/ui/" give "de/ui/".
            if (DefaultLocale != _language)
            {
                package.Add(CreateBinaryPackage(game, _language + path, fileName));
            }

            package.Add(CreateBinaryPackage(game, DefaultLocale + path, fileName));

            var ContentManager = new HierarchicPackageContentManager(id, game, package);

            Log.Info("ContentManager created : " + path + fileName);

            return ContentManager;
        }

        /// <summary>
        /// Opens fileName from the platform asset storage rooted at the given locale-prefixed
        /// directory and wraps the open stream as a package layer.
        /// </summary>
        private BinaryPackage CreateBinaryPackage(Game game, string path, string fileName)
        {
            var stream = game.Platform.FileSystem.CreateAssetStorage(path).OpenStream(fileName);
            var package = new BinaryPackage(stream, true);
            return package;
        }
    }
}
