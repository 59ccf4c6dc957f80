/*
 * Fills a vertex buffer with the mesh's vertices for one animation frame, taken either from one
 * stored frame or blended between two. Both paths go through WriteVertex, which places each local
 * point in the world and copies the colour and the mesh's texture coordinates.
 */
using System;
using Pulse.Graphics;

namespace Pulse.Renderers
{
    public partial class MeshRenderer
    {
        /// <summary>
        /// Writes the mesh's vertices at the positions of one frame (the mesh's own positions for a
        /// frame below 0), each moved to position + transform * (p - origin).
        /// </summary>
        private unsafe void SetFrame(IntPtr vertices, ref Vector2D position, ref Vector2D origin, ref Matrix2D transform, ref Color color, int frame)
        {
            var target = (VertexPosition2DColorTexture*)vertices;
            var source = _mesh.Vertices;
            // The loop runs over the mesh's vertices, so the buffer and each frame must hold at
            // least that many entries; target moves on one vertex per step.
            for (var i = 0; i < source.Length; i++, target++)
            {
                var local = frame >= 0 ? _frames[frame][i] : source[i].Position;
                WriteVertex(target, local, source[i].TextureCoordinates, ref position, ref origin, ref transform, ref color);
            }
        }

        /// <summary>
        /// As SetFrame, with each position between FromFrame and ToFrame by Amount.
        /// </summary>
        private unsafe void InterpolateFrame(IntPtr vertices, ref Vector2D position, ref Vector2D origin, ref Matrix2D transform, ref Color color, ref MeshFrame meshFrame)
        {
            var target = (VertexPosition2DColorTexture*)vertices;
            var source = _mesh.Vertices;
            var from = _frames[meshFrame.FromFrame];
            var to = _frames[meshFrame.ToFrame];
            for (var i = 0; i < source.Length; i++, target++)
            {
                // Amount 0 gives the FromFrame position and 1 the ToFrame one; 0.25 between (0, 0)
                // and (8, 4) gives (2, 1).
                var local = Vector2D.LinearInterpolation(from[i], to[i], meshFrame.Amount);
                WriteVertex(target, local, source[i].TextureCoordinates, ref position, ref origin, ref transform, ref color);
            }
        }

        private static unsafe void WriteVertex(VertexPosition2DColorTexture* target, Vector2D local, Vector2D textureCoordinates, ref Vector2D position, ref Vector2D origin, ref Matrix2D transform, ref Color color)
        {
            // Origin is taken off before the transform, so the transform scales and turns about
            // the origin: with origin (10, 0), a transform that doubles both axes and position
            // (100, 100), local (20, 0) becomes (10, 0), then (20, 0), then (120, 100).
            Vector2D.Subtract(ref local, ref origin, out local);
            Matrix2D.Multiply(ref transform, ref local, out local);
            Vector2D.Add(ref local, ref position, out target->Position);
            target->Color = color;
            target->TextureCoordinates = textureCoordinates;
        }
    }
}
