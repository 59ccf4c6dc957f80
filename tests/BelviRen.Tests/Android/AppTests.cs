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
		// Where the app keeps its authorization.
		private static readonly string Authorization = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Settings", "authorization");

		public AppTests()
		{
			// The server stays up for the rest of the run: the app's schedulers may still call it.
			// A new server knows no authorization: each test starts on a fresh device, which has none.
			PassThroughFacade.StartServer();
			if (Directory.Exists(Path.GetDirectoryName(Authorization)))
				Directory.Delete(Path.GetDirectoryName(Authorization), true);
		}

		[Fact]
		public void TheAppStartedFromAPushKeepsItsTypeAuthorizesAgainstTheServerRunsItsFramesKeepsBackWhileLoggingInAndQuits()
		{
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
			var configs = Path.Combine(Path.GetDirectoryName(Authorization), "Configs", "Md5Cache");
			for (var deadline = DateTime.UtcNow.AddSeconds(30); !(Authorized(Authorization) && File.Exists(configs)) && DateTime.UtcNow < deadline;)
				Assert.Equal(6, host.RunFrames(6));
			Assert.True(Authorized(Authorization));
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

		[Fact]
		public void AnIntentWhoseHandlerThrowsIntoTheCrashHandlerEndsOnlyThatCallAndFramesRunAfterIt()
		{
			var host = new AndroidHost();
			host.Start(typeof(MainActivity).Assembly);
			Assert.Equal(30, host.RunFrames(30));

			// The gift link starts GetGiftOperation, whose resolution fails (ToastsSystem needs a
			// scene from the missing bundles); the crash handler takes it, and OnStart and OnResume
			// still come, each its own call.
			var report = new StringWriter();
			var error = Console.Error;
			Console.SetError(report);
			try
			{
				host.Send("intent vb1007://gift?id=1");
			}
			finally
			{
				Console.SetError(error);
			}
			Assert.Contains("GetGiftOperation", report.ToString());
			Assert.Equal(10, host.RunFrames(10));
			host.Send("pause");
			host.Send("resume");
			Assert.Equal(10, host.RunFrames(10));
			host.Quit();
		}

		private static bool Authorized(string file)
		{
			return File.Exists(file) && File.ReadAllText(file).Contains("sessionKey=") && !File.ReadAllText(file).Contains("sessionKey=\n");
		}
	}
}
