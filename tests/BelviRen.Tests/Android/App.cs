using System;
using System.IO;
using System.Reflection;
using System.Text;
using Android.Content;
using Android.Host;
using BelviRen.Android;
using BelviRen.Server;
using BelviRen.Social.Services;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Android
{
	/// <summary>
	/// The app as the host starts it on a fresh device (its own Personal folder): the game
	/// server's stand-in, then MainActivity under the Android host; its services come from the
	/// container that the app built; Output is what the process printed since (the Android log,
	/// the server's). Disposing quits the activity. An app that quit keeps its device, and its
	/// timers keep calling the one server of the test run.
	/// </summary>
	public sealed class App : IDisposable
	{
		public readonly string Personal;
		public readonly string Settings;
		private static readonly StringBuilder Printed = new StringBuilder();
		public readonly AndroidHost Host = new AndroidHost();
		public readonly GameServer Server;
		public readonly Bootstrapper Bootstrapper;
		private readonly int _start;

		static App()
		{
			var printed = TextWriter.Synchronized(new StringWriter(Printed));
			Console.SetOut(printed);
			Console.SetError(printed);
		}

		public App() : this(null)
		{
		}

		internal App(Intent launchIntent)
		{
			var home = Path.Combine(Path.GetTempPath(), "belviren-" + Path.GetRandomFileName());
			Directory.CreateDirectory(Path.Combine(home, "Documents"));
			Environment.SetEnvironmentVariable("HOME", home);
			Personal = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			Assert.StartsWith(home, Personal);
			Settings = Path.Combine(Personal, "Settings");
			lock (Console.Out)
				_start = Printed.Length;
			Server = PassThroughFacade.StartServer();
			Host.Start(typeof(MainActivity).Assembly, launchIntent);
			var game = typeof(MainActivity).GetField("_game", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Host.Activity);
			Bootstrapper = (Bootstrapper)typeof(BelviRenGame).GetField("_bootstrapper", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game);
		}

		public string Output
		{
			get { lock (Console.Out) return Printed.ToString(_start, Printed.Length - _start); }
		}

		/// <summary>
		/// The session that the server gave the device, once the app's frames have run until it
		/// is authorized.
		/// </summary>
		public string Session
		{
			get
			{
				var session = Bootstrapper.Resolve<ISessionHolder>();
				for (var frames = 0; session.SessionToken == null && frames < 3000; frames += 6)
					Host.RunFrames(6);
				Assert.NotNull(session.SessionToken);
				return session.SessionToken;
			}
		}

		/// <summary>
		/// Runs the app's frames until the output holds the text.
		/// </summary>
		public void WaitFor(string text)
		{
			for (var frames = 0; !Output.Contains(text) && frames < 3000; frames += 6)
				Host.RunFrames(6);
			Assert.Contains(text, Output);
		}

		public void Dispose()
		{
			Host.Quit();
		}
	}
}
