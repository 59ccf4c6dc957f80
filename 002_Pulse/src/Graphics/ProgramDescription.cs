/*
 * Input to CreateProgram: define bits as a ulong, and a Type.
 */
using System;

namespace Pulse.Graphics
{
    public struct ProgramDescription : IGraphicsResourceDescription
    {
        public ulong Defines;
        public System.Type Type;
    }
}
