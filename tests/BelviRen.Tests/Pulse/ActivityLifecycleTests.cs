using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android.Views;
using Pulse;
using Pulse.Platform;
using Pulse.Platform.Android;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	/// <summary>
	/// An engine activity driven the way Android drives it; the game records Pause and Resume.
	/// </summary>
	internal sealed class TestActivity : AndroidActivity
	{
		public readonly List<string> GameCalls = new List<string>();
		public Platform Platform;

		public override AndroidPlatformOptions CreatePlatformOptions()
		{
			return new AndroidPlatformOptions();
		}

		public override Game CreateGame(IPlatform platform)
		{
			Platform = (Platform)platform;
			return new RecordingGame(platform, GameCalls);
		}

		/// <summary>
		/// Android's order up to a running, focused game: the game comes with the view's surface.
		/// </summary>
		public void Start()
		{
			Create();
			// The system gives the view its surface; the stand-in keeps that setter to its host.
			var view = (AndroidView)((ViewGroup)Window.DecorView).GetChildAt(0);
			typeof(Surface).GetProperty("IsValid").SetValue(view.Holder.Surface, true);
			view.SurfaceCreated(view.Holder);
			OnWindowFocusChanged(true);
		}

		/// <summary>
		/// Android's order up to a running activity whose view has no surface yet.
		/// </summary>
		public void Create()
		{
			// The platform reads its assets from the installed package file.
			var package = Path.Combine(System.AppContext.BaseDirectory, "base.apk");
			if (!File.Exists(package))
				new ZipArchive(File.Create(package), ZipArchiveMode.Create).Dispose();
			OnCreate(null);
			OnStart();
			OnResume();
		}

		public void Pause() { OnPause(); }
		public void Resume() { OnResume(); }
		public void Destroy() { OnStop(); OnDestroy(); }

		private sealed class RecordingGame : Game
		{
			private readonly List<string> _calls;

			public RecordingGame(IPlatform platform, List<string> calls) : base(platform)
			{
				_calls = calls;
			}

			public override void Pause()
			{
				_calls.Add("Pause");
				base.Pause();
			}

			public override void Resume()
			{
				_calls.Add("Resume");
				base.Resume();
			}
		}
	}

	[Collection("One activity")]
	public class ActivityLifecycleTests
	{
		[Fact]
		public void GameResumesOnlyWhenActiveAndFocusedAndPausesWhenNoLongerActive()
		{
			var activity = new TestActivity();
			var states = new List<ActivityState>();
			activity.ActivityStateChanged += states.Add;
			activity.Start();
			Assert.Equal(new[] { "Resume" }, activity.GameCalls);

			// Losing only the focus (a dialog on top) leaves the game running.
			activity.OnWindowFocusChanged(false);
			activity.Pause();
			activity.Resume();
			Assert.Equal(new[] { "Resume", "Pause" }, activity.GameCalls);

			activity.OnWindowFocusChanged(true);
			Assert.Equal(new[] { "Resume", "Pause", "Resume" }, activity.GameCalls);
			Assert.Equal(ActivityState.ActiveFocused, states[states.Count - 1]);
			activity.Destroy();
		}

		[Fact]
		public void ActivityClosedBeforeItsSurfaceExistsIsDestroyed()
		{
			var activity = new TestActivity();
			activity.Create();
			activity.Destroy();
			Assert.Empty(activity.GameCalls);
		}
	}
}
