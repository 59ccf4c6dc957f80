/*
 * Base of all events, with an accepted flag that starts false and that Accept and Ignore set.
 */
namespace Pulse.Events
{
	public abstract class Event
	{
		private bool _accept;

		#region Constructors
		protected Event ()
		{
		}
		
		public bool IsAccepted
		{
			get { return _accept; }
		}

		public void Accept()
		{
			_accept = true;
		}

		public void Ignore()
		{
			_accept = false;
		}
		#endregion
	}
}
