/*
 * Native pointer paired with an int length.
 */
using System;

namespace Pulse.Internal.NativeBindings.FreeType
{
    internal struct Data
    {
        public IntPtr pointer;
        public int length;
    }
}
