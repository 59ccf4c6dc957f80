/*
 * Formats tokens into line render parameters within bounds, with a flag for vertical clipping.
 */
using System.Collections.Generic;

namespace Pulse.Text
{
	public interface ITextFormater
	{
		TextBlockRenderParameters FormatLines(IList<string> tokens, GlyphMapRenderContext context, Size bounds, bool verticalBoundsClip);
	}
}
