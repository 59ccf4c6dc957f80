/*
 * Sets up MetroLog file logging at most once, guarded by a static flag. The public Initialize
 * passes GetLogTargets as a factory to the static Initialize. That method builds an enabled
 * LoggingConfiguration and asks the factory for targets using a SolrivexLogLayout. It registers
 * each target for Info through Fatal, installs the configuration as MetroLog's default and writes
 * a first Info entry. GetLogTargets deletes any previous Log.log in the log directory before
 * creating the file target, so each initialisation starts with an empty file.
 */
using System;
using System.IO;
using MetroLog;
using MetroLog.Layouts;
using MetroLog.Targets;
using BelviRen.Social.Services;

namespace BelviRen.Dev
{
    internal class LogInitializer
    {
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
            var logFilePath = Path.Combine(_logDirPath, "Log.log");
            var file = _fileSystem.GetFile(logFilePath);
            if (file.Exists)
            {
                file.Delete();
            }

            return new Target[] {
                				new LogFileTarget (layout, _fileSystem, logFilePath)
            			};
        }

        private static void Initialize(Func<Layout, Target[]> targetsFactory)
        {
            // The flag is static and is set before the factory runs. A later call from any
            // instance therefore returns early without touching the log file, and it returns early
            // even if the first factory call threw.
            if (_isInitialized)
                return;
            _isInitialized = true;

            var configuration = new LoggingConfiguration
            {
                IsEnabled = true
            };

            Target[] targets = targetsFactory(new SolrivexLogLayout());
            for (var i = 0; i < targets.Length; ++i)
            {
                configuration.AddTarget(LogLevel.Info, LogLevel.Fatal, targets[i]);
            }

            LogManagerFactory.DefaultConfiguration = configuration;

            LogManagerFactory
                .DefaultLogManager
                .GetLogger("LogInitializer")
                .Info("Start Logging");
        }

        private static bool _isInitialized = false;

        private readonly ILocalFileSystem _fileSystem;
        private readonly string _logDirPath;
    }
}
