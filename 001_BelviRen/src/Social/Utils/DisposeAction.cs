/*
 * Runs a given action on Dispose, letting a using block wrap arbitrary cleanup.
 */
using System;

namespace BelviRen.Social.Utils
{
	public class DisposeAction : IDisposable
	{
		private readonly Action _action;

		public DisposeAction(Action action)
		{
			_action = action;
		}

		public void Dispose()
		{
			_action();
		}
	}
}
