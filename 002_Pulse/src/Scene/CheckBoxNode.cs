using Pulse.Content;
using Pulse.Events;

namespace Pulse.Scene
{
	/// <summary>
	/// Флажок: отпускание касания внутри границ переключает Down, затем вызывает клик, так что
	/// подписчики Clicked видят уже новое состояние.
	/// </summary>
	public class CheckBoxNode : AbstractButtonNode
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="game">Объект игры.</param>
		/// <param name="contentManager">Менеджер контента.</param>
		public CheckBoxNode(Game game, IContentManager contentManager)
			: base(game, contentManager)
		{
		}

		protected override void OnTouch(AbstractTouchEvent e)
		{
			base.OnTouch(e);

			var up = e as UpEvent;
			if (up != null && IsInPoint(up.UpTouch.Location))
			{
				Down = !Down;
				DoClick();
			}
		}
	}
}
