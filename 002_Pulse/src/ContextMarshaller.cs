using System;

namespace Pulse
{
    /// <summary>
    /// Runs work on the game thread, e.g. from a download or network callback.
    /// </summary>
    public static class ContextMarshaller
    {
        /// <summary>
        /// Set while no platform runs the game thread (the platform clears it when made and sets
        /// it when disposed): work is then dropped, not handed on.
        /// </summary>
        public static bool Disabled;

        /// <summary>
        /// Runs the action on the environment's thread and waits for it: at once when called there,
        /// else through its synchronization context.
        /// </summary>
        public static void Marshal(IThreadEnvironment environment, Action action)
        {
            if (Disabled)
                return;
            if (Environment.CurrentManagedThreadId == environment.ManagedThreadId)
                action();
            else
                environment.SynchronizationContext.Send(state => ((Action)state)(), action);
        }

        /// <summary>
        /// Runs the action on the game thread and waits for it.
        /// </summary>
        public static void Marshal(Game game, Action action)
        {
            Marshal(game.Platform.GameThreadEnvironment, action);
        }

        /// <summary>
        /// Queues the action on the game thread's synchronization context and returns at once.
        /// </summary>
        public static void MarshalAsync(this Game game, Action action)
        {
            if (Disabled)
                return;
            game.Platform.GameThreadEnvironment.SynchronizationContext.Post(state => ((Action)state)(), action);
        }
    }
}
