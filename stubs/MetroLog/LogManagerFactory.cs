// Stands in for MetroLog (LogManagerFactory, the log manager and its configuration), a logging
// library that no registry serves: loggers route each entry to the targets configured for its level.
using System;

namespace MetroLog
{
	public enum LogLevel
	{
		Debug = 1,
		Info,
		Warn,
		Error,
		Fatal
	}


	public static class LogManagerFactory
	{
		private static LoggingConfiguration _defaultConfiguration = new LoggingConfiguration();
		private static readonly LogManager _defaultLogManager = new LogManager(null);


		/// <summary>
		/// Loggers of the default manager read this at each entry, so a configuration set after they
		/// were made still applies to them.
		/// </summary>
		public static LoggingConfiguration DefaultConfiguration
		{
			get { return _defaultConfiguration; }
			set { _defaultConfiguration = value; }
		}

		public static LogManager DefaultLogManager
		{
			get { return _defaultLogManager; }
		}
	}


	public class LogManager
	{
		private readonly LoggingConfiguration _configuration;


		internal LogManager(LoggingConfiguration configuration)
		{
			_configuration = configuration;
		}


		public ILogger GetLogger(string name, LoggingConfiguration config = null)
		{
			return new Logger(name, config ?? _configuration);
		}


		public ILogger GetLogger<T>(LoggingConfiguration config = null)
		{
			return GetLogger(typeof(T), config);
		}


		public ILogger GetLogger(Type type, LoggingConfiguration config = null)
		{
			return GetLogger(type.Name, config);
		}
	}


	public class LoggingConfiguration
	{
		private Binding[] _bindings = new Binding[0];


		public LoggingConfiguration()
		{
			IsEnabled = true;
		}


		public bool IsEnabled { get; set; }


		/// <summary>
		/// Entries from min to max level, both included, go to the target.
		/// </summary>
		public void AddTarget(LogLevel min, LogLevel max, Targets.Target target)
		{
			lock (this)
			{
				var bindings = new Binding[_bindings.Length + 1];
				Array.Copy(_bindings, bindings, _bindings.Length);
				bindings[_bindings.Length] = new Binding(min, max, target);
				_bindings = bindings;
			}
		}


		internal Targets.Target[] GetTargets(LogLevel level)
		{
			Binding[] bindings = _bindings;
			return Array.ConvertAll(Array.FindAll(bindings, b => b.Min <= level && level <= b.Max), b => b.Target);
		}


		private sealed class Binding
		{
			public readonly LogLevel Min;
			public readonly LogLevel Max;
			public readonly Targets.Target Target;


			public Binding(LogLevel min, LogLevel max, Targets.Target target)
			{
				Min = min;
				Max = max;
				Target = target;
			}
		}
	}
}
