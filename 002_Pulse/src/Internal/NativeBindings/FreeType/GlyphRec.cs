using System;

namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// FreeType's FT_GlyphRec, the root of every glyph image; field order must match the native
    /// struct. format is the glyph image format, a four-letter tag.
    /// </summary>
    internal struct GlyphRec
    {
        internal IntPtr library;
        internal IntPtr clazz;
        internal int format;
        internal Vector advance;
    }
}
