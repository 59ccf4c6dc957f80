using System;
using System.IO;
using System.Text;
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
		public void ExceptionOnTheMainLoopIsReportedWithTheLastLogOfTheLocalFileSystem()
		{
			var fileSystem = GameFileSystem.Create();
			using (var log = fileSystem.GetFile("$LOGS/Log.log").Open(OpenFileMode.Create, FileAccessMode.Write))
			{
				var line = Encoding.UTF8.GetBytes("INFO|Race|race 3 started\n");
				log.Write(line, 0, line.Length);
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
				Console.SetError(error);
			}

			Assert.Contains("crash report", report.ToString());
			Assert.Contains("race crashed", report.ToString());
			Assert.Contains("race 3 started", report.ToString());
		}
	}
}
