/*
 * Writes two race logs into the game's file system and sets up the crash handler over them. It
 * then throws on the main loop while Console.Error is captured, and expects the report to name the
 * exception and hold only the newer log.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using Android.App;
using BelviRen.Android.Common;
using BelviRen.Social.FileSystem;
using BelviRen.Tests.Services;
using BelviRen.Tests.Network;
using Xunit;

namespace BelviRen.Tests.Android
{
	// The crash handler and the app share the process's one crash reporter and main loop.
	[Collection(PassThroughFacade.NetworkConfigCollection)]
	public class CrashHandlerTests
	{
		[Fact]
		public void ExceptionOnTheMainLoopIsReportedWithTheNewestLogOfTheLocalFileSystem()
		{
			var fileSystem = GameFileSystem.Create();
			foreach (var race in new[] { 2, 3 })
			{
				using (var log = fileSystem.GetFile("$LOGS/Log" + race + ".log").Open(OpenFileMode.Create, FileAccessMode.Write))
				{
					var line = Encoding.UTF8.GetBytes("INFO|Race|race " + race + " started\n");
					log.Write(line, 0, line.Length);
				}
				// The pause leaves Log3 written later than Log2, so it is the newest log the
				// report should carry.
				Thread.Sleep(20);
			}
			AndroidCrashHandler.Initialize(new Activity(), "test-app", fileSystem);

			var report = new StringWriter();
			var error = Console.Error;
			Console.SetError(report);
			try
			{
				// Marked handled by the crash handler, the exception does not end the process.
				Application.SynchronizationContext.Post(state => throw new InvalidOperationException("race crashed"), null);
				Application.SynchronizationContext.Send(state => { }, null);
			}
			finally
			{
				// Restored in finally so the writer set before the test is back even when posting
				// throws.
				Console.SetError(error);
			}

			Assert.Contains("crash report", report.ToString());
			Assert.Contains("race crashed", report.ToString());
			Assert.Contains("race 3 started", report.ToString());
			Assert.DoesNotContain("race 2 started", report.ToString());
		}
	}
}
