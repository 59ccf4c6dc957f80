/*
 * Turns the next firing of an event into a Task: the handler removes itself through unSubscribe,
 * then completes the returned task.
 */
using System;
using System.Threading.Tasks;

namespace BelviRen.Common
{
	public class EventHelper
	{
		public static Task TaskFromEvent(Action<Action> subscribe, Action<Action> unSubscribe)
		{
			var taskSource = new TaskCompletionSource<bool>();

			Action action = null;
			action = () =>
			{
				unSubscribe(action);
				taskSource.SetResult(true);
			};

			subscribe(action);

			return taskSource.Task;
		}
	}
}
