using System;
using System.IO;
using System.Reflection;
using Android.Content;
using Android.Host;
using BelviRen.Android;
using BelviRen.Social.Analytics;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Android
{
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class AppTests
	{
		public AppTests()
		{
			// The server stays up for the rest of the run: the app's schedulers may still call it.
			PassThroughFacade.StartServer();
		}

		[Fact]
		public void TheAppStartedFromAPushKeepsItsTypeAuthorizesAgainstTheServerRunsItsFramesKeepsBackWhileLoggingInAndQuits()
		{			// Where the app keeps its authorization: a fresh device has none.
			var authorization = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Settings", "authorization");
			if (Directory.Exists(Path.GetDirectoryName(authorization)))
				Directory.Delete(Path.GetDirectoryName(authorization), true);

			// The user taps a push notification: its type is kept as the launch options.
			var host = new AndroidHost();
			host.Start(typeof(MainActivity).Assembly, new Intent(Intent.ActionMain).PutExtra("notificationType", "dailyPrize"));
			Assert.IsType<MainActivity>(host.Activity);
			Assert.True(MainActivity.IsVisible);
			var launchOptions = (ILaunchOptionsStore)typeof(MainActivity).GetField("_launchOptionsStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Activity);
			Assert.True(launchOptions.TryLoad(out var affiliate, out var campaign, out var tracker));
			Assert.Equal(new[] { "Internal", "PushNotification", "dailyPrize" }, new[] { affiliate, campaign, tracker });

			// Load authorizes the device against the server while the frames run, and saves the
			// configs that the server answers beside the authorization.
			var configs = Path.Combine(Path.GetDirectoryName(authorization), "Configs", "Md5Cache");
			for (var deadline = DateTime.UtcNow.AddSeconds(30); !(Authorized(authorization) && File.Exists(configs)) && DateTime.UtcNow < deadline;)
				Assert.Equal(6, host.RunFrames(6));
			Assert.True(Authorized(authorization));
			Assert.True(File.Exists(configs));
			Assert.Equal(60, host.RunFrames(60));

			host.Send("back");
			Assert.Equal("no dialog is shown", host.Send("button yes"));
			Assert.False(host.IsEnded);

			host.Send("pause");
			Assert.False(MainActivity.IsVisible);
			host.Send("resume");
			Assert.True(MainActivity.IsVisible);
			host.Quit();
			Assert.False(MainActivity.IsVisible);
		}

		private static bool Authorized(string file)
		{
			return File.Exists(file) && File.ReadAllText(file).Contains("sessionKey=") && !File.ReadAllText(file).Contains("sessionKey=\n");
		}
	}
}
