using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// A vertex description matched to a program: each element with the attribute location the
    /// program reads it from (-1 when the program does not use it).
    /// </summary>
    internal class OpenGlInputLayout
    {
        public readonly OpenGlInputElement[] Elements;
        public readonly int Stride;

        public OpenGlInputLayout(OpenGlInputElement[] elements, int stride)
        {
            Elements = elements;
            Stride = stride;
        }
    }

    internal struct OpenGlInputElement
    {
        public int Location;
        public VertexFormat Format;
        public int Offset;
    }
}
