namespace Pulse.TtfFont
{
	/// <summary>
	/// A TrueType font read by the platform's font provider; each glyph map opens a font of its own
	/// over it, since size and weight are set per font.
	/// </summary>
	public abstract class TtfResource : DisposableResource
	{
		public abstract ITtfFont CreateFont();
	}
}
