/*
 * Abstract device-bound graphics object that keeps the BlendDescription it was constructed with,
 * readonly afterwards.
 */
namespace Pulse.Graphics.States
{
	public abstract class BlendState : GraphicsObject
	{
		public readonly BlendDescription Description;

		protected BlendState(IGraphicsDevice device, BlendDescription description)
			: base(device)
		{
			Description = description;
		}
	}
}
