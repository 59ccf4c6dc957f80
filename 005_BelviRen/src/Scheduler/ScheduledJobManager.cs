/*
 * Keeps registered scheduled jobs and persists each job's last execution time as JSON in the
 * "Crontab" config store, keyed by job name. Register jobs before calling Load, because Load only
 * visits jobs already in the list. Update should then be called repeatedly; it saves a job
 * whenever that job reports a run. Read and write exceptions are swallowed, so a job whose entry
 * fails keeps its in-memory time.
 */
using System;
using System.Collections.Generic;
using MetroLog;
using BelviRen.Common;
using BelviRen.Network;

namespace BelviRen.Scheduler
{
	public class ScheduledJobManager
	{
		private const string ConfigStoreName = "Crontab";

		private readonly List<IScheduledJob> _operations = new List<IScheduledJob>();

		private readonly ConfigFilesStore _configFilesStore;

		private readonly IJsonSerializer _serializer;

		public ScheduledJobManager(ConfigManager configManager, IJsonSerializer serializer)
		{
			_configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
			_serializer = serializer;
		}

		public void Load()
		{
			foreach (var _operation in _operations)
			{
				if (_configFilesStore.FileConfigExists(_operation.Name))
				{
					try
					{
						var job = _configFilesStore.GetFileConfig(_operation.Name);
						using (var editor = job.GetEditor())
						{
							// The stored time replaces the job's construction-time value, so the
							// next due run is computed from the persisted last run.
							var time = _serializer.Deserialize<DateTime>(editor.Data);
							_operation.LastExecutionTime = time;
						}
					}
					catch
					{
					}
				}
				else
				{
					// With no stored entry yet, the job's current in-memory time is written so
					// later loads find one.
					Save(_operation);
				}
			}
		}

		private void Save(IScheduledJob job)
		{
			var json = _configFilesStore.GetOrAddConfigFile(job.Name);
			try
			{
				using (var editor = json.GetEditor())
				{
					editor.Data = _serializer.Serialize(job.LastExecutionTime);
				}
			}
			catch
			{
			}
		}

		public void Register(IScheduledJob job)
		{
			_operations.Add(job);
		}
	
		public void Update()
		{
			foreach (var _operation in _operations)
			{
				// A job returns true only when its action ran and reported success; other ticks
				// leave the store untouched.
				if (_operation.Update())
				{
					Save(_operation);
				}
			}
		}

	}
}
