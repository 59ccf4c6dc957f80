// Stands in for MetroLog's ILogger and its logger: an entry is stamped, then handed to each
// target that the configuration binds to its level.
using System;

namespace MetroLog
{
	public interface ILogger
	{
		void Debug(string message, params object[] ps);

		void Info(string message, Exception ex = null);

		void Info(string message, params object[] ps);

		void Warn(string message, Exception ex = null);

		void Error(string message, Exception ex = null);
	}


	internal class Logger : ILogger
	{
		private readonly string _name;
		private readonly LoggingConfiguration _configuration;


		public Logger(string name, LoggingConfiguration configuration)
		{
			_name = name;
			_configuration = configuration;
		}


		public void Debug(string message, params object[] ps)
		{
			Log(LogLevel.Debug, message, ps, null);
		}


		public void Info(string message, Exception ex = null)
		{
			Log(LogLevel.Info, message, null, ex);
		}


		public void Info(string message, params object[] ps)
		{
			Log(LogLevel.Info, message, ps, null);
		}


		public void Warn(string message, Exception ex = null)
		{
			Log(LogLevel.Warn, message, null, ex);
		}


		public void Error(string message, Exception ex = null)
		{
			Log(LogLevel.Error, message, null, ex);
		}


		/// <summary>
		/// The message is formatted only when some target takes the level. Each target's write is
		/// started here and not awaited; a write that completes synchronously is done on return.
		/// </summary>
		private void Log(LogLevel level, string message, object[] ps, Exception ex)
		{
			LoggingConfiguration configuration = _configuration ?? LogManagerFactory.DefaultConfiguration;
			if (!configuration.IsEnabled)
				return;

			Targets.Target[] targets = configuration.GetTargets(level);
			if (targets.Length == 0)
				return;

			if (ps != null && ps.Length > 0)
				message = string.Format(message, ps);

			var entry = new LogEventInfo(level, _name, message, ex);
			var context = new LogWriteContext();
			foreach (Targets.Target target in targets)
				target.WriteAsync(context, entry);
		}
	}
}
