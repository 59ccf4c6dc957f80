/*
 * Serves bundled assets by opening the installed package file as a zip archive and rooting storage
 * at its assets folder. The package path comes from the activity's package info. AssetStorage is
 * built once in the constructor, while CreateAssetStorage opens a new archive rooted at a
 * subfolder of assets on every call. Dispose releases only the shared asset storage.
 */
using System.IO;
using Android.App;
using Android.Content.PM;
using Pulse.Storage;
using Pulse.Utils;

namespace Pulse.Platform.Android
{
	internal class FileSystem : IFileSystem
	{
		private const string AssetsDirectory = "assets";
		private readonly string _appFileName;
		private readonly string _appDirName;
		private readonly IFileStorage _assetStorage;

		public FileSystem(Activity activity)
		{
			var manager = activity.BaseContext.PackageManager;
			PackageInfo po = manager.GetPackageInfo(activity.BaseContext.PackageName, PackageInfoFlags.Configurations);
			_appDirName = Path.GetDirectoryName(po.ApplicationInfo.SourceDir);
			_appFileName = Path.GetFileName(po.ApplicationInfo.SourceDir);
			using (var fileStorage = new FileStorage(_appDirName))
			{
				_assetStorage = new ZipStorage(fileStorage.CreateZipArchive(_appFileName), AssetsDirectory);
			}
		}

		public string GetFolderPath(SpecialFolder folder)
		{
			switch (folder)
			{
				case SpecialFolder.Asset:
					return AssetsDirectory;
				case SpecialFolder.Fonts:
					return "/system/fonts";
				default:
					// Folders other than Asset and Fonts map to an empty string.
					return string.Empty;
			}
		}

		public IFileStorage AssetStorage
		{
			get
			{
				return _assetStorage;
			}
		}

		public IFileStorage CreateAssetStorage(string path)
		{
			using (var fileStorage = new FileStorage(_appDirName))
			{
				return new ZipStorage(fileStorage.CreateZipArchive(_appFileName), Path.Combine(AssetsDirectory, path));
			}
		}

		public void Dispose()
		{
			_assetStorage.Dispose();
		}
	}
}
