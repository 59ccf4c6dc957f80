using System;

namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// One bitmap that the engine's FreeType helper renders a set of glyphs into: Rows lines of
    /// Pitch bytes, Width pixels of them used.
    /// </summary>
    internal struct FT_EX_GlyphBatch
    {
        internal int Rows;
        internal int Width;
        internal int Pitch;
        internal IntPtr Buffer;
    }
}
