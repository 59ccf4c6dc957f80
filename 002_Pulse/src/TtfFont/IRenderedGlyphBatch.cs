/*
 * Buffer is an unmanaged pointer, so its bitmap is read through Rows, Width and Pitch instead of a
 * managed array.
 */
using System;

namespace Pulse.TtfFont
{
	public interface IRenderedGlyphBatch
	{
		int Rows
		{
			get;
		}

		int Width
		{
			get;
		}

		int Pitch
		{
			get;
		}

		IntPtr Buffer
		{
			get;
		}

		int GlyphCount
		{
			get;
		}

		GlyphDescription GetGlyphDescription(int index);
	}
}
