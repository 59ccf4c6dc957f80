// Stands in for MetroLog's targets and layouts (MetroLog.Targets.Target and AsyncTarget,
// MetroLog.Layouts.Layout): a target writes each entry it gets, formatted by its layout.
using System.Threading.Tasks;

namespace MetroLog.Targets
{
	public abstract class Target
	{
		protected Target(Layouts.Layout layout)
		{
			Layout = layout;
		}


		public Layouts.Layout Layout { get; private set; }


		internal abstract Task<LogWriteOperation> WriteAsync(LogWriteContext context, LogEventInfo entry);
	}


	public abstract class AsyncTarget : Target
	{
		protected AsyncTarget(Layouts.Layout layout) : base(layout)
		{
		}


		internal override Task<LogWriteOperation> WriteAsync(LogWriteContext context, LogEventInfo entry)
		{
			return WriteAsyncCore(context, entry);
		}


		protected abstract Task<LogWriteOperation> WriteAsyncCore(LogWriteContext context, LogEventInfo entry);
	}
}

namespace MetroLog.Layouts
{
	public abstract class Layout
	{
		public abstract string GetFormattedString(LogWriteContext context, LogEventInfo info);
	}
}
