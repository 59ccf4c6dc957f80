/*
 * FreeType bitmap glyph: the base glyph, left and top offsets, and the bitmap.
 */
namespace Pulse.Internal.NativeBindings.FreeType
{
    internal struct BitmapGlyphRec
    {
        internal GlyphRec root;
        internal int left;
        internal int top;
        internal BitmapRec bitmap;
    }
}
