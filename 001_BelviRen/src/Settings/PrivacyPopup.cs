/*
 * Popup that scrolls its privacy text upward on its own and lets the user drag it. Update
 * auto-scrolls the node while no touch is held and clamps its Y between -Size and 0. SendEvent
 * handles touches the base screen did not accept and drags the text by their vertical movement.
 */
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Menu;

namespace BelviRen.Settings
{
	class PrivacyPopup : Screen
	{
		/// <summary>
		/// Starting value only; InitializeControls replaces it with the height of the "size" node.
		/// </summary>
		private float Size = 5500;

		protected override string CloseButtonName
		{
			get { return "btnBack"; }
		}

		Node _privacy;
		bool _touch;
		Point _touchPosition;

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreatePrivacyNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			node.Dispose();
		}

		public void Create(MenuNodesFactory menuNodesFactory)
		{
			Create(menuNodesFactory, null);
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			var size = node.FindById<Node>("size");
			_privacy = node.FindById("privasy");

			Size = size.BoundingRect.Height;
		}

		public override void Update(GameTime time)
		{
			if (!_touch)
			{
				// Scrolls at 100 units per second, so a 0.016 s frame moves the text up 1.6.
				var deltaTime = (float)time.ElapsedTime.TotalSeconds*100;
				_privacy.TransformModel.Position -= new Vector2D(0, deltaTime);
			}

			if (_privacy.TransformModel.Position.Y < -Size)
			{
				_privacy.TransformModel.Position = new Vector2D(0, -Size);
			}

			if (_privacy.TransformModel.Position.Y > 0)
			{
				_privacy.TransformModel.Position = new Vector2D(0, 0);
			}

			base.Update(time);
		}

		public override void SendEvent(AbstractTouchEvent e)
		{
			base.SendEvent(e);
			// A touch down starts a drag and pauses auto-scroll. A move shifts the text by the
			// change in Y since the last event. Any other unaccepted event ends the drag.
			if (!e.IsAccepted)
			{
				if (e is TouchEvent)
				{
					_touch = true;

					_touchPosition = e.Touch.Location;
				}
				else
				{
					if (e is MoveEvent)
					{
						var move = (MoveEvent)e;

						var position = move.MoveTouch.Location.Y - _touchPosition.Y;
						_privacy.TransformModel.Position += new Vector2D(0, position);

						_touchPosition = move.MoveTouch.Location;
					}
					else
					{
						_touch = false;
					}
				}
			}
		}
	}
}
