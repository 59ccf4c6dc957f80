using Pulse.Content;
using Pulse.Events;

namespace Pulse.Scene
{
	/// <summary>
	/// Кнопка: нажата, пока касание, начатое на ней, держится в её границах; клик при отпускании
	/// внутри границ.
	/// </summary>
	public class ButtonNode : AbstractButtonNode
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="game">Объект игры.</param>
		/// <param name="contentManager">Менеджер контента.</param>
		public ButtonNode(Game game, IContentManager contentManager)
			: base(game, contentManager)
		{
		}

		/// <summary>
		/// A touch presses the button; moving out of the bounds or a cancel releases it without a
		/// click, and the release inside the bounds of a still pressed button clicks.
		/// </summary>
		protected override void OnTouch(AbstractTouchEvent e)
		{
			base.OnTouch(e);

			if (e is TouchEvent)
			{
				Down = true;
				return;
			}

			var move = e as MoveEvent;
			if (move != null)
			{
				Down = IsInPoint(move.MoveTouch.Location);
				return;
			}

			var up = e as UpEvent;
			if (up != null)
			{
				bool click = Down && IsInPoint(up.UpTouch.Location);
				Down = false;
				if (click)
					DoClick();
				return;
			}

			if (e is CancelTouchEvent)
				Down = false;
		}
	}
}
