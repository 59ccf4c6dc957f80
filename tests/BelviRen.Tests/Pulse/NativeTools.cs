/*
 * Makes unique temporary paths and runs command-line tools that produce test media. Run throws
 * when a tool exits with a nonzero code, quoting the tool's error output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BelviRen.Tests.Pulse
{
	/// <summary>
	/// Makes test media with Debian's command-line encoders (.ci/run installs them).
	/// </summary>
	internal static class NativeTools
	{
		public static string TempFile(string extension)
		{
			// A GUID in "N" format is 32 hex digits without dashes, which keeps every path unique.
			return Path.Combine(Path.GetTempPath(), "belviren-" + Guid.NewGuid().ToString("N") + extension);
		}

		public static void Run(string tool, params string[] arguments)
		{
			var start = new ProcessStartInfo(tool) { RedirectStandardError = true, RedirectStandardOutput = true };
			foreach (var argument in arguments)
				start.ArgumentList.Add(argument);
			using (var process = Process.Start(start))
			{
				// Standard error becomes the exception message; standard output is read and thrown
				// away.
				var errors = process.StandardError.ReadToEnd();
				process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new InvalidOperationException(tool + " failed: " + errors);
			}
		}
	}
}
