/*
 * Draws a SkinnedMesh through an IPrimitiveBatcher in the same way as MeshRenderer, blending
 * between the two frames named by MeshFrame. It takes no position or transform, and it draws only
 * once both a mesh and BoneModels are set. Setting SkinnedMesh caches the mesh's Frames array.
 */
using System;

using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace Pulse.Renderers
{
    public partial class SkinnedMeshRenderer
    {
        private SkinnedMesh _mesh;
        private Vector2D[][] _frames;
        /// <summary>
        /// Draw does nothing while this is null.
        /// </summary>
        public TransformModel[] BoneModels;
        public MeshFrame MeshFrame;

        public SkinnedMeshRenderer()
        {
            MeshFrame = Renderers.MeshFrame.Initial;
        }

        public SkinnedMesh SkinnedMesh
        {
            get
            {
                return _mesh;
            }
            set
            {
                if (_mesh != value)
                {
                    _mesh = value;
                    if (_mesh != null)
                    {
                        // Setting null leaves _frames holding the previous mesh's frames.
                        _frames = _mesh.Frames;
                    }
                }
            }
        }

        public unsafe void Draw(Color color, IPrimitiveBatcher batcher)
        {
            if (_mesh != null && BoneModels != null)
            {
                var indices = _mesh.Indices;
                var indice_count = indices.Length;

                batcher.PrepareBatch(_mesh.PrimitiveType, _mesh.Texture, indice_count, _mesh.SkinnedMeshVertices.Length);
                var buffer = batcher.AllocBuffer(indice_count, _mesh.SkinnedMeshVertices.Length);

                // Indices are moved past the batch's existing vertices, so 0, 1, 2 with BaseVertex
                // 12 become 12, 13, 14. The sum is cast to ushort and has to stay below 65536.
                ushort* ptr = (ushort*)((IntPtr)buffer.Indices).ToPointer();
                ushort bv = (ushort)buffer.BaseVertex;
                for (int i = 0; i < indices.Length; i++)
                {
                    *ptr++ = (ushort)(indices[i] + bv);
                }

                // Amount 0 or equal frames draws FromFrame, Amount 1 draws ToFrame, and any other
                // amount interpolates.
                if (MeshFrame.Amount == 0.0f || MeshFrame.FromFrame == MeshFrame.ToFrame)
                {
                    SetFrame(buffer.Vertices, ref color, MeshFrame.FromFrame);
                }
                else if (MeshFrame.Amount == 1.0f)
                {
                    SetFrame(buffer.Vertices, ref color, MeshFrame.ToFrame);
                }
                else
                {
                    InterpolateFrame(buffer.Vertices, ref color, ref MeshFrame);
                }
            }
        }
    }
}
