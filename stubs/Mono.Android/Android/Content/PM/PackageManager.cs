// Stands in for android.content.pm of Xamarin's Mono.Android: the package manager of a device on
// which this program is the one installed package, and the enums of the manifest attributes. The
// package is described by its manifest (AndroidManifest.xml beside the package file), when it has one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content.PM
{
	[Flags]
	public enum PackageInfoFlags
	{
		MetaData = 0x80,
		Configurations = 0x4000
	}

	public enum LaunchMode
	{
		SingleTask = 2
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 0x80
	}

	public enum ScreenOrientation
	{
		Portrait = 1
	}

	[Register("android/content/pm/ApplicationInfo")]
	public class ApplicationInfo : Java.Lang.Object
	{
		public string SourceDir { get; set; }
		public Bundle MetaData { get; set; }
	}

	[Register("android/content/pm/PackageInfo")]
	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName { get; set; }
		public string VersionName { get; set; }
		public ApplicationInfo ApplicationInfo { get; set; }
	}

	[Register("android/content/pm/PackageManager")]
	public class PackageManager : Java.Lang.Object
	{
		private static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
		internal static readonly PackageManager Instance = new PackageManager();
		private readonly Dictionary<string, string> _metaData = new Dictionary<string, string>();

		/// <summary>
		/// The installed package: its package file (base.apk, as Android names it) beside the program,
		/// its name, version and application meta-data from the manifest there; with no manifest, named
		/// after the program, at the program's version.
		/// </summary>
		private PackageManager()
		{
			var program = Assembly.GetEntryAssembly() ?? typeof(PackageManager).Assembly;
			var version = program.GetName().Version ?? new Version(1, 0);
			PackageName = program.GetName().Name.ToLowerInvariant();
			VersionName = version.ToString(3);
			SourceDir = Path.Combine(AppContext.BaseDirectory, "base.apk");
			var manifest = Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml");
			if (File.Exists(manifest))
			{
				var root = XElement.Load(manifest);
				PackageName = (string)root.Attribute("package") ?? PackageName;
				VersionName = (string)root.Attribute(AndroidNs + "versionName") ?? VersionName;
				foreach (var item in root.Elements("application").Elements("meta-data"))
				{
					_metaData[(string)item.Attribute(AndroidNs + "name")] = (string)item.Attribute(AndroidNs + "value");
				}
			}
		}

		internal string PackageName { get; private set; }
		internal string VersionName { get; private set; }
		internal string SourceDir { get; private set; }

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			var metaData = new Bundle();
			foreach (var item in _metaData)
			{
				metaData.Put(item.Key, item.Value);
			}
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = VersionName,
				ApplicationInfo = new ApplicationInfo
				{
					SourceDir = SourceDir,
					MetaData = (flags & PackageInfoFlags.MetaData) != 0 ? metaData : null
				}
			};
		}
	}
}
