namespace Pulse.TtfFont
{
	/// <summary>
	/// The bytes of a TrueType or OpenType font; each font created over them opens a FreeType face
	/// of its own.
	/// </summary>
	internal sealed class FreeTypeResource : TtfResource
	{
		private readonly byte[] _data;

		public FreeTypeResource(byte[] data)
		{
			_data = data;
		}

		public override ITtfFont CreateFont()
		{
			return new FreeTypeFont(_data);
		}
	}
}
