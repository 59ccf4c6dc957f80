// Stands in for the device's launcher and its user, the console of the Android host: starts the app
// (the assembly named on the command line, else the BelviRen.Android.dll beside the host), turns each
// line of standard input into Android events, and ends the app at "quit" or at the end of input.
// What the app writes to the console and to Debug/Trace (Android's log) is shown; the Android
// stand-in logs its own messages to standard error.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Android.Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Trace.Listeners.Add(new ConsoleTraceListener());
			var app = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "BelviRen.Android.dll");
			var host = new AndroidHost();
			try
			{
				host.Start(Assembly.LoadFrom(Path.GetFullPath(app)));
				string line;
				while (!host.IsEnded && (line = Console.ReadLine()) != null)
				{
					var reply = host.Send(line);
					if (reply != null)
					{
						Console.WriteLine("host: " + reply);
					}
				}
				host.Quit();
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("host: " + e);
				return 1;
			}
			Console.WriteLine("host: the activity is destroyed");
			return 0;
		}
	}
}
