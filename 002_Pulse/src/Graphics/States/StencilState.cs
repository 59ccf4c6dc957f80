/*
 * Abstract device-bound graphics object storing the StencilDescription passed to its constructor,
 * readonly afterwards.
 */
namespace Pulse.Graphics.States
{
	public abstract class StencilState : GraphicsObject
	{
		public readonly StencilDescription Description;

		protected StencilState(IGraphicsDevice device, StencilDescription description)
			: base(device)
		{
			Description = description;
		}
	}
}
