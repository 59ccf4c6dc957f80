namespace Pulse.Graphics.States
{
	// Represents a hardware state for vertex and pixel sampling.
	public abstract class SamplerState : GraphicsObject
	{
		/// <summary>
		/// Keeps the sampler description it was built with; subclasses apply it to the device.
		/// </summary>
		public readonly SamplerDescription Description;

		protected SamplerState(IGraphicsDevice device, SamplerDescription description)
			: base(device)
		{
			Description = description;
		}
	}
}
