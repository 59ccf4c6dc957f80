/*
 * Reads a glyph map whose kind is not known in advance by trying the bitmap glyph map reader first
 * and the TrueType glyph map reader second.
 */
using Pulse.Text;

namespace Pulse.Content
{
	public class AbstractGlyphMapReader : IContentTypeReader<AbstractGlyphMap>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<AbstractGlyphMap>

		public AbstractGlyphMap ReadType(TypeReaderContext context, object instance)
		{
			var manager = context.Support.TypeReaderManager;
			AbstractGlyphMap map = manager.GetReader<BitmapGlyphMap>().ReadType(context, instance);
			if (map == null)
			{
				// The bitmap attempt may have advanced the stream, so it is rewound to the start
				// before the TrueType reader parses it.
				context.Stream.Seek(0, System.IO.SeekOrigin.Begin);
				map = manager.GetReader<TtfGlyphMap>().ReadType(context, instance);
			}
			return map;
		}

		#endregion
	}
}
