/*
 * FreeType bitmap: rows, width, row pitch, a pointer to the pixel buffer, gray levels, pixel mode
 * and palette.
 */
using System;

namespace Pulse.Internal.NativeBindings.FreeType
{
    internal struct BitmapRec
    {
        internal int rows;
        internal int width;
        internal int pitch;
        internal IntPtr buffer;
        internal short num_grays;
        internal Pixel_Mode pixel_mode;
        internal Byte palette_mode;
        internal IntPtr palette;
    }
}
