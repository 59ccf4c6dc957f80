using Pulse.Platform;
using Pulse.TtfFont;

namespace Pulse.Text
{
	/// <summary>
	/// Makes glyph maps of a TrueType font on the platform's graphics device.
	/// </summary>
	public class TtfGlyphMapSource
	{
		private readonly TtfResource _resource;
		private readonly IPlatform _platform;

		public TtfGlyphMapSource(TtfResource resource, IPlatform platform)
		{
			_resource = resource;
			_platform = platform;
		}

		public TtfGlyphMap GetGlyphMap(bool premultAlpha)
		{
			return new TtfGlyphMap(_resource.CreateFont(), _platform.GraphicsDevice, premultAlpha);
		}
	}
}
