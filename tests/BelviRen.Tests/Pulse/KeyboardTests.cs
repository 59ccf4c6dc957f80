using System.Collections.Generic;
using Android.Views;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	[Collection("One activity")]
	public class KeyboardTests
	{
		/// <summary>
		/// Keys go to the engine's keyboard first; a back key that nothing in the game accepts
		/// falls through to Android, which finishes the activity.
		/// </summary>
		[Fact]
		public void BackKeyReachesTheGameAndOnlyAnUnacceptedOneFinishesTheActivity()
		{
			var activity = new TestActivity();
			activity.Start();
			var keyboard = activity.Platform.InputManager.Keyboard;
			var keys = new List<string>();
			var accept = true;
			keyboard.KeyDown += e => { keys.Add("down " + e.KeyCode); if (accept) e.Accept(); };
			keyboard.KeyUp += e => { keys.Add("up " + e.KeyCode); if (accept) e.Accept(); };

			Assert.True(activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back)));
			Assert.True(activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back)));
			Assert.False(activity.IsFinishing);

			accept = false;
			activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Down, Keycode.Back));
			activity.DispatchKeyEvent(new KeyEvent(KeyEventActions.Up, Keycode.Back));
			Assert.True(activity.IsFinishing);
			Assert.Equal(new[] { "down Back", "up Back", "down Back", "up Back" }, keys);
			activity.Destroy();
		}
	}
}
