using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Android.Content;
using BelviRen.Android;
using BelviRen.Social.Analytics;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Android
{
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class AppTests
	{
		[Fact]
		public void TheAppStartedFromAPushKeepsItsTypeAuthorizesAgainstTheServerTakesTouchesKeepsBackWhileLoggingInAndQuits()
		{
			// The user taps a push notification: its type is kept as the launch options. The app
			// authorizes the device against the server while its frames run.
			using (var app = new App(new Intent(Intent.ActionMain).PutExtra("notificationType", "dailyPrize")))
			{
				var host = app.Host;
				Assert.IsType<MainActivity>(host.Activity);
				Assert.True(MainActivity.IsVisible);
				var launchOptions = (ILaunchOptionsStore)typeof(MainActivity).GetField("_launchOptionsStore", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Activity);
				Assert.True(launchOptions.TryLoad(out var affiliate, out var campaign, out var tracker));
				Assert.Equal(new[] { "Internal", "PushNotification", "dailyPrize" }, new[] { affiliate, campaign, tracker });

				// The configs that the server answers are saved beside the authorization.
				Assert.NotNull(app.Session);
				var configs = Path.Combine(app.Settings, "Configs", "Md5Cache");
				for (var frames = 0; !File.Exists(configs) && frames < 3000; frames += 6)
					host.RunFrames(6);
				Assert.True(File.Exists(configs));
				Assert.Equal(60, host.RunFrames(60));

				// A tap reaches the game's touch panel as a touch down and up at its point.
				var touches = new List<string>();
				var panel = app.Bootstrapper.Game.Platform.TouchPanel;
				panel.Down += t => touches.Add("down " + t.Location.X + "," + t.Location.Y);
				panel.Up += (from, to) => touches.Add("up " + from.Location.X + "," + from.Location.Y + " to " + to.Location.X + "," + to.Location.Y);
				host.Send("tap 10 20");
				Assert.Equal(new[] { "down 10,20", "up 10,20 to 10,20" }, touches);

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
		}

		[Fact]
		public void AnIntentWhoseHandlerThrowsIntoTheCrashHandlerEndsOnlyThatCallAndFramesRunAfterIt()
		{
			using (var app = new App())
			{
				Assert.Equal(30, app.Host.RunFrames(30));

				// The gift link starts GetGiftOperation, whose resolution fails (ToastsSystem needs a
				// scene from the missing bundles); the crash handler takes it, and OnStart and
				// OnResume still come, each its own call.
				app.Host.Send("intent vb1007://gift?id=1");
				Assert.Contains("GetGiftOperation", app.Output);
				Assert.Equal(10, app.Host.RunFrames(10));
				app.Host.Send("pause");
				app.Host.Send("resume");
				Assert.Equal(10, app.Host.RunFrames(10));
			}
		}
	}
}
