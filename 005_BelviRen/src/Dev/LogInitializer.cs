/*
 * Sets up MetroLog once per process. It deletes any existing Log.log in the given directory,
 * creates a file target for that path using the Solrivex layout, and registers the target for
 * levels Info through Fatal. It then installs the result as the default configuration and writes a
 * first entry. A static flag turns later calls into no-ops, even when they come from a different
 * instance.
 */
using System;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;
using BelviRen.Social.Services;
using IFile = BelviRen.Social.FileSystem.IFile;

namespace BelviRen.Dev
{
	internal class LogInitializer
	{
		private static bool _isInitialized;
		private readonly ILocalFileSystem _fileSystem;
		private readonly string _logDirPath;


		public LogInitializer(ILocalFileSystem fileSystem, string logDirPath)
		{
			_fileSystem = fileSystem;
			_logDirPath = logDirPath;
		}


		public void Initialize()
		{
			Initialize(GetLogTargets);
		}


		private Target[] GetLogTargets(Layout layout)
		{
			string logPath = System.IO.Path.Combine(_logDirPath, "Log.log");

			IFile file = _fileSystem.GetFile(logPath);
			// Deleting first makes each run start a fresh log instead of appending to the previous
			// one.
			if (file.Exists)
				file.Delete();
			
			return new Target[]
			       	{
			       		new LogFileTarget(layout, _fileSystem, logPath)
			       	};
		}
		 
		
		
		private static void Initialize(Func<Layout, Target[]> targetsFactory)
		{
			if (_isInitialized)
				return;
			
			_isInitialized = true;
			
			var config = new LoggingConfiguration { IsEnabled = true };
			
			Target[] targets = targetsFactory(new SolrivexLogLayout());
			// Only levels Info through Fatal are sent to these targets, so Debug and Trace entries
			// are not written to the file.
			for (int i = 0; i < targets.Length; i++)
				config.AddTarget(LogLevel.Info, LogLevel.Fatal, targets[i]);

			LogManagerFactory.DefaultConfiguration = config;
			// This entry is written after the configuration is installed, so it goes through the
			// new file target.
			LogManagerFactory.DefaultLogManager.GetLogger("LogInitializer").Info("Start Logging");
		}
	}
}
