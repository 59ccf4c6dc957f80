namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// Where one glyph lies in a rendered batch and how it is placed on the text line, as the
    /// engine's FreeType helper fills it.
    /// </summary>
    internal struct FT_EX_GlyphDescription
    {
        internal int CharIndex;
        internal int OffsetInBitmapX;
        internal int OffsetInBitmapY;
        internal int GlyphOffsetX;
        internal int GlyphOffsetY;
        internal int GlyphSizeWidth;
        internal int GlyphSizeHeight;
        internal int GlyphDimensionWidth;
        internal int GlyphDimensionHeight;
    }
}
