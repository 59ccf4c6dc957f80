/*
 * Runs cron-scheduled jobs and persists when each one last ran. Jobs are added with Register. Load
 * then restores each job's last run time from a config store entry named after the job, or writes
 * the current time when no entry exists. Update asks every job whether it ran and saves the time
 * for those that did. SimpleScheduledJob pairs an NCrontab schedule with a callback that decides
 * whether a run counts.
 */
using System;
using System.Collections.Generic;
using NCrontab;
using BelviRen.Common;
using BelviRen.Network;

namespace BelviRen.Scheduler
{
    public class ScheduledJobManager
    {
        private const string ConfigStoreName = "Crontab";

        private readonly ConfigFilesStore _configFilesStore;
        private readonly IJsonSerializer _serializer;
        private readonly List<IScheduledJob> _operations = new List<IScheduledJob>();

        public ScheduledJobManager(ConfigManager configManager, IJsonSerializer serializer)
        {
            _configFilesStore = configManager.GetConfigFileStore(ConfigStoreName);
            _serializer = serializer;
        }

        /// <summary>
        /// Only jobs registered before this call are restored. An entry that fails to read or
        /// deserialize leaves the job's existing time in place and is not rewritten.
        /// </summary>
        public void Load()
        {
            foreach (var item in _operations)
            {
                if (_configFilesStore.FileConfigExists(item.Name))
                {
                    try
                    {
                        var configFile = _configFilesStore.GetFileConfig(item.Name);

                        using (var configEditor = configFile.GetEditor())
                        {
                            var date = _serializer.Deserialize<DateTime>(configEditor.Data);
                            item.LastExecutionTime = date;
                        }
                    }
                    catch
                    {
                        continue;
                    }
                }
                else
                {
                    Save(item);
                }
            }
        }

        /// <summary>
        /// Writes the job's last execution time under its name. Any failure to edit or serialize is
        /// ignored, so that time may go unsaved.
        /// </summary>
        private void Save(IScheduledJob job)
        {
            var configFile = _configFilesStore.GetOrAddConfigFile(job.Name);
            try
            {
                using (var configEditor = configFile.GetEditor())
                {
                    configEditor.Data = _serializer.Serialize(job.LastExecutionTime);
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
            foreach (var job in _operations)
            {
                if (job.Update())
                    Save(job);
            }
        }
    }

    class SimpleScheduledJob : IScheduledJob
    {
        private readonly CrontabSchedule _crontabSchedule;
        private readonly string _name;
        private readonly Func<IScheduledJob, bool> _action;

        public string Name
        {
            get { return _name; }
        }

        public DateTime LastExecutionTime { get; set; }
        public DateTime NextExecutionTime { get; set; }
        public CrontabSchedule CrontabSchedule
        {
            get { return _crontabSchedule; }
        }

        /// <summary>
        /// Parses the rule with NCrontab and starts from the current UTC time, so a new job first
        /// fires at the next matching occurrence after creation.
        /// </summary>
        public SimpleScheduledJob(string rule, string name, Func<IScheduledJob, bool> action)
        {
            _name = name;
            _action = action;

            _crontabSchedule = CrontabSchedule.Parse(rule);
            LastExecutionTime = DateTime.UtcNow;
            NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);
        }

        /// <summary>
        /// Recomputes the next occurrence from LastExecutionTime on every call, so a time restored
        /// by Load takes effect. With an hourly rule and a last run at 10:15, the next run is
        /// 11:00. If the action returns false, the time is not advanced and the action is retried
        /// on every later Update until it returns true.
        /// </summary>
        public virtual bool Update()
        {
            var now = DateTime.UtcNow;

            NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);

            var doUpdate = false;
            if (now >= NextExecutionTime)
            {
                doUpdate = _action(this);

                if (doUpdate)
                {
                    LastExecutionTime = DateTime.UtcNow;
                    NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);
                }
            }

            return doUpdate;
        }
    }
}
