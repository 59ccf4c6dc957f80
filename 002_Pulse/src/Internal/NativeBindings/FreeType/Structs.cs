/*
 * These mirror FreeType records as sequential structs for marshaling, and each reports its native
 * size through SizeInBytes. SizeInBytes uses Marshal.SizeOf in every struct except
 * OutlineFuncsRec, where it is summed from pointer sizes. RenderedGlyphBatch is the one that holds
 * managed data: it pairs a batch header with an array of per-glyph descriptions and serves them
 * through IRenderedGlyphBatch, copying a description into a new GlyphDescription on each request.
 */
using System.Runtime.InteropServices;
using Pulse.TtfFont;

namespace Pulse.Internal.NativeBindings.FreeType
{
    /// <summary>
    /// A simple structure used to store a 2D vector: FreeType's FT_Vector, two FT_Pos values, each
    /// a C long and so pointer-sized, as in BBoxRec.
    /// </summary>
    public struct Vector
    {
        /// <summary>
        /// The horizontal coordinate.
        /// </summary>
        public System.IntPtr x;

        /// <summary>
        /// The vertical coordinate.
        /// </summary>
        public System.IntPtr y;

        /// <summary>
        /// Two pointer-sized values: 16 bytes on a 64-bit platform.
        /// </summary>
        internal static int SizeInBytes
        {
            get
            {
                return (Marshal.SizeOf(typeof(Vector)));
            }
        }
    }

    internal struct OutlineFuncsRec
    {
        public System.IntPtr move_to;
        public System.IntPtr line_to;
        public System.IntPtr conic_to;
        public System.IntPtr cubic_to;
        internal int shift;
        internal System.IntPtr delta;

        internal static int SizeInBytes
        {
            get
            {
                // Counts six pointer-sized slots and treats the int shift as one of them. On
                // 64-bit that is 4*8 + 8 + 8 = 48, which matches the sequential layout, where
                // shift takes 4 bytes plus 4 bytes of padding before delta.
                return ((((System.IntPtr.Size * 4) + System.IntPtr.Size) + Marshal.SizeOf(typeof(System.IntPtr))));
            }
        }
    }

    internal struct SpanRec
    {
        internal short x;
        internal ushort len;
        internal byte coverage;

        internal static int SizeInBytes
        {
            get
            {
                // The fields add up to 2 + 2 + 1 = 5 bytes, but the struct is padded to its 2-byte
                // alignment, so this returns 6.
                return (Marshal.SizeOf(typeof(SpanRec)));
            }
        }
    }

    internal struct RasterParamsRec
    {
        internal System.IntPtr target;
        internal System.IntPtr source;
        public int flags;
        public System.IntPtr gray_spans;
        public System.IntPtr black_spans;
        public System.IntPtr bit_test;
        public System.IntPtr bit_set;
        public System.IntPtr user;
        /// <summary>
        /// Embedded by value, so SizeInBytes depends on BBoxRec's layout as well as on the pointer
        /// fields above.
        /// </summary>
        internal BBoxRec clip_box;

        internal static int SizeInBytes
        {
            get
            {
                return (Marshal.SizeOf(typeof(RasterParamsRec)));
            }
        }
    }

    internal struct ListNodeRec
    {
        internal System.IntPtr prev;
        internal System.IntPtr next;
        internal System.IntPtr data;

        internal static int SizeInBytes
        {
            get
            {
                return (Marshal.SizeOf(typeof(ListNodeRec)));
            }
        }
    }

    internal struct BitmapSizeRec
    {
        /// <summary>
        /// The two shorts fill 4 bytes; on 64-bit, 4 more bytes of padding align size, giving 8 +
        /// 3*8 = 32 bytes in all.
        /// </summary>
        internal short height;
        internal short width;
        internal System.IntPtr size;
        internal System.IntPtr x_ppem;
        internal System.IntPtr y_ppem;

        internal static int SizeInBytes
        {
            get
            {
                return (Marshal.SizeOf(typeof(BitmapSizeRec)));
            }
        }
    }

    internal struct ParameterRec
    {
        internal System.UIntPtr tag;
        internal System.IntPtr data;

        internal static int SizeInBytes
        {
            get
            {
                return (Marshal.SizeOf(typeof(ParameterRec)));
            }
        }
    }

    internal struct RenderedGlyphBatch : IRenderedGlyphBatch
    {
        internal FT_EX_GlyphDescription[] _glyphs;
        internal FT_EX_GlyphBatch _glyphBatch;

        public RenderedGlyphBatch(FT_EX_GlyphBatch glyphBatch, FT_EX_GlyphDescription[] glyphs)
        {
            _glyphBatch = glyphBatch;
            _glyphs = glyphs;
        }

        /// <summary>
        /// Rows, Width, Pitch and Buffer are read from the batch header, while GlyphCount comes
        /// from the array. A default instance, whose array is null, therefore throws on GlyphCount.
        /// </summary>
        public int Rows => _glyphBatch.Rows;
        public int Width => _glyphBatch.Width;
        public int Pitch => _glyphBatch.Pitch;
        public System.IntPtr Buffer => _glyphBatch.Buffer;
        public int GlyphCount => _glyphs.Length;
        public GlyphDescription GetGlyphDescription(int index)
        {
            // An index outside 0..GlyphCount-1 throws IndexOutOfRangeException from this array
            // access.
            FT_EX_GlyphDescription glyph = _glyphs[index];
            return new GlyphDescription
            {
                CharIndex = glyph.CharIndex,
                GlyphDimensionHeight = glyph.GlyphDimensionHeight,
                GlyphDimensionWidth = glyph.GlyphDimensionWidth,
                GlyphOffsetX = glyph.GlyphOffsetX,
                GlyphOffsetY = glyph.GlyphOffsetY,
                GlyphSizeHeight = glyph.GlyphSizeHeight,
                GlyphSizeWidth = glyph.GlyphSizeWidth,
                OffsetInBitmapX = glyph.OffsetInBitmapX,
                OffsetInBitmapY = glyph.OffsetInBitmapY,
            };
        }
    }
}
