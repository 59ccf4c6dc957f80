using System.IO;
using BelviRen.Android.Common;
using BelviRen.Social.Services;

namespace BelviRen.Tests.Services
{
	/// <summary>
	/// The game's local file system as the platform makes it: the device's files under a root
	/// folder, here a new folder for each test.
	/// </summary>
	internal static class GameFileSystem
	{
		public static LocalFileSystem Create()
		{
			var root = Path.Combine(Path.GetTempPath(), "belviren-" + Path.GetRandomFileName());
			Directory.CreateDirectory(root);
			return new LocalFileSystem(new AndroidDeviceFileSystem(), root);
		}
	}
}
