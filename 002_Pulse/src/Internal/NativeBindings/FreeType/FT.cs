using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// FreeType's entry points that the engine calls, and those of the engine's own helper
    /// (FT_EX_), which renders glyph batches and reads a size's line metrics. An FT_Long or FT_ULong
    /// is a C long, pointer-sized, hence IntPtr and UIntPtr; an FT_Error is 0 on success.
    /// </summary>
    internal static class FT
    {
        private const string FreeTypeLibrary = "libfreetype.so";
        private const string HelperLibrary = "libfreetype_ex.so";

        internal const uint KERNING_DEFAULT = 0;

        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Init_FreeType(out IntPtr library);

        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Done_FreeType(IntPtr library);

        /// <summary>
        /// The data must stay in place until the face is done.
        /// </summary>
        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_New_Memory_Face(IntPtr library, IntPtr data, IntPtr size, IntPtr faceIndex, out IntPtr face);

        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Done_Face(IntPtr face);

        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Set_Pixel_Sizes(IntPtr face, uint width, uint height);

        /// <summary>
        /// The glyph index of a character, 0 when the face has none.
        /// </summary>
        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern uint FT_Get_Char_Index(IntPtr face, UIntPtr charCode);

        /// <summary>
        /// The kerning between two glyph indices, in 26.6 fixed point.
        /// </summary>
        [DllImport(FreeTypeLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_Get_Kerning(IntPtr face, uint leftGlyph, uint rightGlyph, uint kernMode, out Vector kerning);

        [DllImport(HelperLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_EX_GetLineMetrics(IntPtr face, out int lineHeight, out int baseOffset);

        /// <summary>
        /// Renders the characters, in order, into one bitmap of at most maxWidth x maxHeight and
        /// returns how many were placed before one did not fit; glyphs gets one description each.
        /// </summary>
        [DllImport(HelperLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int FT_EX_RenderGlyphBatch(IntPtr face, uint[] chars, int count, bool bold, int maxWidth, int maxHeight,
            out FT_EX_GlyphBatch batch, [Out] FT_EX_GlyphDescription[] glyphs);

        [DllImport(HelperLibrary, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void FT_EX_FreeGlyphBatch(ref FT_EX_GlyphBatch batch);
    }
}
