/*
 * An event that carries a string fixed at construction.
 */
namespace Pulse.Events
{
	public class TextEvent : Event
	{
		#region Public fields

		public readonly string Text;

		#endregion
		#region Constructors

		public TextEvent(string newText)
		{
			Text = newText;
		}
		#endregion
	}
}
