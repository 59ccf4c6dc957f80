/*
 * Runs the messenger login under the app host. Connect is started on the Android application's
 * synchronization context, and one frame is run. The host output must show the messenger's auth
 * URI and the main activity must be hidden. Resuming without a token must then end the login task
 * in cancellation, with no messenger session token stored.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using BelviRen.Android;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Tests.Android;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Lanmeza
{
	/// <summary>
	/// The messenger's login as the login screen's Connect button starts it, under the host with
	/// the messenger installed.
	/// </summary>
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class MessengerLoginTests
	{
		[Fact]
		public async Task TheMessengerIsAskedForATokenAndTheUserComingBackWithoutOneCancelsTheLogin()
		{
			using (var app = new App())
			{
				Assert.NotNull(app.Session);
				Task login = null;
				// Send runs the delegate synchronously on the context, so login is assigned before
				// the frame runs.
				Application.SynchronizationContext.Send(_ => login = app.Bootstrapper.Resolve<ISocialConnector>().Connect(), null);
				app.Host.RunFrames(1);
				Assert.Contains("com.lanmeza.voip://auth?appId=1007", app.Output);
				Assert.False(MainActivity.IsVisible);

				app.Host.Send("resume");
				Assert.True(MainActivity.IsVisible);
				// WhenAny with a 30-second delay fails the test instead of hanging if the login
				// never ends.
				Assert.Same(login, await Task.WhenAny(login, Task.Delay(TimeSpan.FromSeconds(30))));
				await Assert.ThrowsAnyAsync<OperationCanceledException>(() => login);
				Assert.Null(app.Bootstrapper.Resolve<ISessionHolder>().LanmezaSessionToken);
			}
		}
	}
}
