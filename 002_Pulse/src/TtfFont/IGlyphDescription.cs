/*
 * Describes one glyph in a font bitmap: its character index, its position in the bitmap, its
 * offsets, and two width/height pairs, all as settable integers.
 */
namespace Pulse.TtfFont
{
    #region Using Directives


    #endregion

    public interface IGlyphDescription
    {
        int CharIndex { get; set; }
        int OffsetInBitmapX { get; set; }
        int OffsetInBitmapY { get; set; }
        int GlyphOffsetX { get; set; }
        int GlyphOffsetY { get; set; }
        int GlyphSizeWidth { get; set; }
        int GlyphSizeHeight { get; set; }
        int GlyphDimensionWidth { get; set; }
        int GlyphDimensionHeight { get; set; }
    }
}
