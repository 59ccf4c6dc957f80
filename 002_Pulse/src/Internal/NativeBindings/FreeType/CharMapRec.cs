/*
 * FreeType charmap: a pointer to the owning face, an encoding tag, and platform and encoding ids.
 */
using System;
using System.Text;

namespace Pulse.Internal.NativeBindings.FreeType
{
    internal struct CharMapRec
    {
        internal IntPtr face;
        internal Encoding encoding;
        internal ushort platform_id;
        internal ushort encoding_id;
    }
}
