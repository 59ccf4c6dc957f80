/*
 * Makes a text node editable through the platform soft keyboard. A touch released inside the node
 * opens soft input seeded with the current line. Text events replace EditedLine.Text, and
 * releasing Back or Enter hides the keyboard. The property map adds MaxTextLength on top of
 * TextRendererNode's properties.
 */
using OpenTK;
using Pulse.Renderers;
using Pulse.Input;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Components;
using Pulse.Content;

namespace Pulse.Scene
{
	public class TextRendererEditNode : TextRendererNode
	{
		protected TextRendererEditNode(Game game, IContentManager contentManager)
			: base(game, contentManager)
		{
			IsTouchable = true;
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		#region registration stuff

		public readonly static PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<TextRendererEditNode, int>(
				"MaxTextLength",
				(o, v) => o.EditedLine.MaxLength = v,
				o => o.EditedLine.MaxLength,
				0);
			

			return TextRendererNode.RegisterProperties(map);
		}
		#endregion

		/// <summary>
		/// Key and text events are handled here first, and every event still goes on to the base
		/// dispatch afterwards.
		/// </summary>
		public override void DispatchEvent(Event e)
		{
			var ke = e as KeyEvent;
			if (ke != null)
			{
				OnKey(ke);
			}
			else
			{
				var te = e as TextEvent;
				if (te != null)
				{
					// The incoming text replaces the whole line rather than being appended.
					EditedLine.Text = te.Text;
					te.Accept();
				}
			}

			base.DispatchEvent(e);
		}

		protected override void OnTouch(AbstractTouchEvent e)
		{
			base.OnTouch(e);
			var up = e as UpEvent;
			// A release outside the node's bounds does not open the keyboard.
			if (up != null && IsInPoint(up.UpTouch.Location))
			{
				Game.Platform.InputManager.ShowSoftInput(this, new InputInitialData
					{
						Keyboard =
						{
							Text = EditedLine.Text,
						}
					});
			}

			// Every touch event is accepted, whatever its kind or location.
			e.Accept();
		}

		protected void OnKey(KeyEvent keyEvent)
		{
			if (keyEvent.State == KeyState.Up)
			{
				switch (keyEvent.KeyCode)
				{
					case Keys.Back:
					case Keys.Enter:
						Game.Platform.InputManager.HideSoftInput();
						break;
				}

				// All key releases are accepted, not only Back and Enter. Presses are left
				// unaccepted.
				keyEvent.Accept();
			}
		}
	}
}
