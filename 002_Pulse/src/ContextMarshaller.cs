using System;

namespace Pulse
{
	/// <summary>
	/// Runs work on the game thread, e.g. from a download or network callback.
	/// </summary>
	public static class ContextMarshaller
	{
		/// <summary>
		/// Queues the action on the game thread's synchronization context and returns at once.
		/// </summary>
		public static void MarshalAsync(this Game game, Action action)
		{
			game.Platform.GameThreadEnvironment.SynchronizationContext.Post(state => ((Action)state)(), action);
		}
	}
}
