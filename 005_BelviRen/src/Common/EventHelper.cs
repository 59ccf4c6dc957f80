/*
 * Turns the next firing of an event into a Task. The handler passed to subscribe first removes
 * itself through unSubscribe and then completes the task, so a caller can await one occurrence.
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

            action =
                () =>
                {
                    unSubscribe(action);
                    taskSource.SetResult(true);
                };

            subscribe(action);

            var task = taskSource.Task;
            return task;
        }
    }
}
