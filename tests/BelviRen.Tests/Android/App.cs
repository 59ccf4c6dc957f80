using System;
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Host;
using BelviRen.Android;
using BelviRen.Social.Services;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Android
{
	/// <summary>
	/// The app as the host starts it on a fresh device: the game server's stand-in, then
	/// MainActivity under the Android host, its frames run until the device is authorized; its
	/// services come from the container that the app built. Disposing quits the activity.
	/// </summary>
	public sealed class App : IDisposable
	{
		public static readonly string Settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Settings");
		public readonly AndroidHost Host = new AndroidHost();
		public readonly Bootstrapper Bootstrapper;

		public App() : this(null)
		{
		}

		internal App(Intent launchIntent)
		{
			if (Directory.Exists(Settings))
				Directory.Delete(Settings, true);
			PassThroughFacade.StartServer();
			Host.Start(typeof(MainActivity).Assembly, launchIntent);
			var game = typeof(MainActivity).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Activity);
			Bootstrapper = (Bootstrapper)typeof(BelviRenGame).GetField("_bootstrapper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
			var session = Bootstrapper.Resolve<ISessionHolder>();
			for (var deadline = DateTime.UtcNow.AddSeconds(30); session.SessionToken == null && DateTime.UtcNow < deadline;)
				Host.RunFrames(6);
			Assert.NotNull(session.SessionToken);
		}

		public void Dispose()
		{
			Host.Quit();
		}
	}
}
