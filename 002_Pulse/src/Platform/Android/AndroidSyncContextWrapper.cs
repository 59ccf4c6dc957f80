/*
 * Wraps another SynchronizationContext so each sent or posted callback first calls the view's
 * MakeCurrentSafe and then runs. The callback and its state are packed into a struct that passes
 * through the inner context as its state object, and ProcessCallback unpacks it.
 */
using System.Threading;

namespace Pulse.Platform.Android
{
	public class AndroidSyncContextWrapper : SynchronizationContext
	{
		private struct CallbackContext
		{
			public SendOrPostCallback CallBack;
			public object State;
		}

		private readonly AndroidView _view;
		private readonly SynchronizationContext _innerContext;

		public AndroidSyncContextWrapper(SynchronizationContext innerContext, AndroidView view)
		{
			_view = view;
			_innerContext = innerContext;
		}

		public override void Send(SendOrPostCallback d, object state)
		{
			var ctx = new CallbackContext { CallBack = d, State = state };
			// Send and Post differ only in which inner method schedules ProcessCallback, so
			// blocking or queueing follows the inner context.
			_innerContext.Send(ProcessCallback, ctx);
		}

		public override void Post(SendOrPostCallback d, object state)
		{
			var ctx = new CallbackContext { CallBack = d, State = state };
			_innerContext.Post(ProcessCallback, ctx);
		}

		private void ProcessCallback(object state)
		{
			var ctx = (CallbackContext)state;
			// MakeCurrentSafe runs before the user callback on whatever thread the inner context
			// uses.
			_view.MakeCurrentSafe();
			ctx.CallBack(ctx.State);
		}
	}
}
