/*
 * FreeType bounding box whose coordinates are held as pointer-sized integers.
 */
using System;

namespace Pulse.Internal.NativeBindings.FreeType
{
    internal struct BBoxRec
    {
        internal IntPtr xMin;
        internal IntPtr yMin;
        internal IntPtr xMax;
        internal IntPtr yMax;
    }
}
