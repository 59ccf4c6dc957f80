/*
 * Runs a callback on a cron schedule once the next occurrence after the last run has passed. The
 * last run starts at the construction time in UTC. The callback's return value decides whether a
 * run counts.
 */
using System;
using NCrontab;

namespace BelviRen.Scheduler
{
	class SimpleScheduledJob : IScheduledJob
	{
		private readonly CrontabSchedule _crontabSchedule;

		private readonly string _name;

		private readonly Func<IScheduledJob, bool> _action;

		public SimpleScheduledJob(string rule, string name, Func<IScheduledJob, bool> action)
		{
			_name = name;
			_action = action;
			// An invalid rule makes Parse throw, so no job is created.
			_crontabSchedule = CrontabSchedule.Parse(rule);
			LastExecutionTime = DateTime.UtcNow;
			NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);
		}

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

		public virtual bool Update()
		{
			var now = DateTime.UtcNow;
			// Recomputed on every tick because LastExecutionTime may have been overwritten from
			// storage. For example, rule "0 * * * *" with a last run at 10:15 gives 11:00; a tick
			// at 11:00:05 fires.
			NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);
			var executed = false;
			if (now >= NextExecutionTime)
			{
				executed = _action.Invoke(this);
				// A false result leaves LastExecutionTime unchanged, so the action is retried on
				// every later tick.
				if (executed)
				{
					LastExecutionTime = DateTime.UtcNow;
					NextExecutionTime = _crontabSchedule.GetNextOccurrence(LastExecutionTime);
				}
			}
			return executed;
		}

	}
}
