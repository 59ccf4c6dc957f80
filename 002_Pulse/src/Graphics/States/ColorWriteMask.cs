/*
 * Flag set of the color channels that may be written; All is R | G | B | A, which is 15.
 */
using System;

namespace Pulse.Graphics.States
{
    [Flags]
    public enum ColorWriteMask
    {
        None = 0,
        R = 1,
        G = 2,
        B = 4,
        A = 8,
        All = R | G | B | A
    }
}
