/*
 * Flag set of the planes to clear; All combines color, depth and stencil into the value 7.
 */
using System;

namespace Pulse.Graphics
{
    [Flags]
    public enum ClearPlane
    {
        Color = 1,
        Depth = 2,
        Stencil = 4,
        All = Color | Depth | Stencil
    }
}
