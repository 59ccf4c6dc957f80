using Android.Host;
using BelviRen.Android;
using Xunit;

namespace BelviRen.Tests.Android
{
	[Collection("Android app")]
	public class AppTests
	{
		[Fact]
		public void LauncherStartsMainActivityVisibleUntilPausedAndTheGameKeepsBackWhileLoggingIn()
		{
			var host = new AndroidHost();
			host.Start(typeof(MainActivity).Assembly);
			Assert.IsType<MainActivity>(host.Activity);
			Assert.True(MainActivity.IsVisible);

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
}
