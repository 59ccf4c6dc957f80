/*
 * Show and Hide toggle the bar; UpdateSize takes viewport and content sizes, and UpdatePosition
 * takes the content position.
 */
namespace Pulse.Scene
{
	public interface IScrollBar
	{
		void Show();

		void UpdateSize(Size viewPortSize, Size contentSize);

		void UpdatePosition(Vector2D contentPosition);

		void Hide();
	}
}
