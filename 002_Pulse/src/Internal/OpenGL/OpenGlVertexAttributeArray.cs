/*
 * Keeps GL's pointer for one attribute location in step with the vertex data while skipping
 * repeated calls: the constructor enables the location, and Set remembers the last buffer, format,
 * stride and pointer so that only a change reaches GL.
 */
using System;
using OpenTK.Graphics.ES20;
using Pulse.Graphics;

namespace Pulse.Internal.OpenGL
{
    /// <summary>
    /// One vertex attribute location: enabled once, and its pointer sent again only when the
    /// buffer, format, stride or pointer changes.
    /// </summary>
    internal class OpenGlVertexAttributeArray
    {
        private readonly int _location;
        /// <summary>
        /// Makes the first Set reach GL even when its arguments equal the fields' defaults, such as
        /// buffer 0 and a zero pointer.
        /// </summary>
        private bool _set;
        private int _bufferId;
        private VertexFormat _format;
        private int _stride;
        private IntPtr _pointer;

        public OpenGlVertexAttributeArray(int location)
        {
            _location = location;
            GL.EnableVertexAttribArray(location);
        }

        /// <summary>
        /// Colours of bytes are normalized to 0..1; the other formats are floats.
        /// </summary>
        public void Set(int bufferId, VertexFormat format, int stride, IntPtr pointer)
        {
            if (_set && _bufferId == bufferId && _format == format && _stride == stride && _pointer == pointer)
                return;
            _set = true;
            _bufferId = bufferId;
            _format = format;
            _stride = stride;
            _pointer = pointer;
            switch (format)
            {
                case VertexFormat.Vector2D:
                    GL.VertexAttribPointer(_location, 2, VertexAttribPointerType.Float, false, stride, pointer);
                    break;
                case VertexFormat.Color:
                    // Four unsigned bytes per vertex, normalized by GL, so 255 arrives as 1.0 and
                    // 128 as about 0.5.
                    GL.VertexAttribPointer(_location, 4, VertexAttribPointerType.UnsignedByte, true, stride, pointer);
                    break;
                case VertexFormat.ColorF:
                    GL.VertexAttribPointer(_location, 4, VertexAttribPointerType.Float, false, stride, pointer);
                    break;
                // Any format not named above is read as a single float per vertex.
                default:
                    GL.VertexAttribPointer(_location, 1, VertexAttribPointerType.Float, false, stride, pointer);
                    break;
            }
        }
    }
}
