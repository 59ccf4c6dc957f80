/*
 * Abstract device-bound graphics object storing the RasterizerDescription passed to its
 * constructor, readonly afterwards.
 */
namespace Pulse.Graphics.States
{
	public abstract class RasterizerState : GraphicsObject
	{
		public readonly RasterizerDescription Description;

		protected RasterizerState(IGraphicsDevice device, RasterizerDescription description)
			: base(device)
		{
			Description = description;
		}
	}
}
