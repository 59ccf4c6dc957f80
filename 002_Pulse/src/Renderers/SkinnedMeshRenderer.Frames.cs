using System;
using Pulse.Graphics;

namespace Pulse.Renderers
{
    public partial class SkinnedMeshRenderer
    {
        /// <summary>
        /// Each skinned vertex is the weighted sum of its next BoneVertexCount bone vertices, each
        /// placed by its bone: bone world position + bone world transform * (p - bone origin). The
        /// bone vertices take the positions of the frame (their own for a frame below 0).
        /// </summary>
        private unsafe void SetFrame(IntPtr vertices, ref Color color, int frame)
        {
            var boneVertices = _mesh.BoneVertices;
            var target = (VertexPosition2DColorTexture*)vertices;
            var k = 0;
            foreach (var vertex in _mesh.SkinnedMeshVertices)
            {
                var sum = Vector2D.Zero;
                for (var b = 0; b < vertex.BoneVertexCount; b++, k++)
                    sum += Place(boneVertices[k], frame >= 0 ? _frames[frame][k] : boneVertices[k].Position);
                WriteVertex(target++, sum, vertex.TextureCoordinates, ref color);
            }
        }

        /// <summary>
        /// As SetFrame, with each bone vertex between FromFrame and ToFrame by Amount.
        /// </summary>
        private unsafe void InterpolateFrame(IntPtr vertices, ref Color color, ref MeshFrame meshFrame)
        {
            var boneVertices = _mesh.BoneVertices;
            var from = _frames[meshFrame.FromFrame];
            var to = _frames[meshFrame.ToFrame];
            var target = (VertexPosition2DColorTexture*)vertices;
            var k = 0;
            foreach (var vertex in _mesh.SkinnedMeshVertices)
            {
                var sum = Vector2D.Zero;
                for (var b = 0; b < vertex.BoneVertexCount; b++, k++)
                    sum += Place(boneVertices[k], Vector2D.LinearInterpolation(from[k], to[k], meshFrame.Amount));
                WriteVertex(target++, sum, vertex.TextureCoordinates, ref color);
            }
        }

        private Vector2D Place(BoneVertex boneVertex, Vector2D local)
        {
            var bone = BoneModels[boneVertex.BoneIndex];
            Vector2D.Subtract(ref local, ref bone.origin, out local);
            Matrix2D.Multiply(ref bone.worldTransform, ref local, out local);
            return (local + bone.worldPosition) * boneVertex.Weight;
        }

        private static unsafe void WriteVertex(VertexPosition2DColorTexture* target, Vector2D position, Vector2D textureCoordinates, ref Color color)
        {
            target->Position = position;
            target->Color = color;
            target->TextureCoordinates = textureCoordinates;
        }
    }
}
