namespace Pulse.Scene
{
	/// <summary>
	/// Abstract model for effects that is stored in NodeModelCollection
	/// </summary>
	public abstract class AbstractEffectModel
	{
		/// <summary>
		/// Gets bitmask of supported effect interfaces.
		/// </summary>
		public readonly int InterfacesMask;

		/// <summary>
		/// Applies model parameters to effect.
		/// </summary>
		public abstract void ApplyParams(Graphics.Effect effect);

		/// <summary>
		/// Initializes a new instance of the AbstractEffectModel class.
		/// </summary>
		protected AbstractEffectModel(int interfacesMask)
		{
			// Bitmask of effect interfaces this model can fill; compared with
			// Effect.ImplementedInterfacesMask before ApplyParams is called.
			InterfacesMask = interfacesMask;
		}
	}
}
