/*
 * Per-glyph record for a bitmap font, laid out sequentially and packed to four bytes.
 */
using System.Runtime.InteropServices;

namespace Pulse.BitmapFont
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct GlyphResource
    {
        public Rectangle SourceRectangle;

        public Point Offset;

        public int Id;

        public int XAdvance;
    }
}
