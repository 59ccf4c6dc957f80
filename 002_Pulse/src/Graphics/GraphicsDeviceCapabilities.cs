/*
 * Flag set of optional device features; None (0) means that none are present.
 */
using System;

namespace Pulse.Graphics
{
    [Flags]
    public enum GraphicsDeviceCapabilities
    {
        None = 0,
        NonPow2Textures = 1,
        MapBufferWriteOnly = 2,
        MapBuffer = 4,
    }
}
