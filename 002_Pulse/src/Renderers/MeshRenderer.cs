/*
 * Draws a Mesh through an IPrimitiveBatcher, with MeshFrame naming two frames of the mesh and how
 * far to blend from the first to the second. Setting Mesh caches its Frames array. Draw reserves
 * space in the batch, copies the mesh indices shifted to where the batcher placed the vertices,
 * and then fills the vertex buffer from one frame or from a blend of two.
 */
using System;

using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    /// <summary>
    /// Names a pair of frames and a blend amount, where 0 means FromFrame alone and 1 means ToFrame
    /// alone.
    /// </summary>
    public struct MeshFrame: IEquatable<MeshFrame>
    {
        /// <summary>
        /// The meshframe is not set yet.
        /// </summary>
        public const int InitialFrame = -1;
        public int FromFrame;
        public int ToFrame;
        public float Amount;

        /// <summary>
        /// Both frames start at InitialFrame (-1) with Amount 0, so Draw passes -1 to SetFrame
        /// until a frame is set.
        /// </summary>
        public static readonly MeshFrame Initial = new MeshFrame() { FromFrame = InitialFrame, ToFrame = InitialFrame, Amount = 0.0f };

        /// <summary>
        /// Determines whether the specified <see cref="MeshFrame"/> is equal to this instance.
        /// </summary>
        /// <returns><c>true</c> if the specified <see cref="MeshFrame"/> is equal to this instance; otherwise, <c>false</c>.</returns>
        /// <param name="other">The <see cref="MeshFrame"/> to compare with this instance.</param>
        public bool Equals(MeshFrame other)
        {
            // Amount is compared exactly, so two blends that differ only by float rounding count
            // as different.
            return FromFrame == other.FromFrame && ToFrame == other.ToFrame && Amount == other.Amount;
        }

        /// <summary>
        /// Linears interpolates between two frames.
        /// </summary>
        /// <param name="start">Starting frame</param>
        /// <param name="end">Ending frame</param>
        /// <param name="amount">Interpolation</param>
        public static MeshFrame LinearInterpolate(MeshFrame start, MeshFrame end, float amount)
        {
            // The result takes FromFrame from each argument, not ToFrame from end, and the given
            // amount replaces both amounts.
            return new MeshFrame { FromFrame = start.FromFrame, ToFrame = end.FromFrame, Amount = amount };
        }
    }

    public partial class MeshRenderer
    {
        private Mesh _mesh;
        private Vector2D[][] _frames;
        public MeshFrame MeshFrame;

        public MeshRenderer()
        {
            MeshFrame = Renderers.MeshFrame.Initial;
        }

        /// <summary>
        /// Setting null clears the mesh but leaves _frames holding the previous mesh's frames.
        /// </summary>
        public Mesh Mesh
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
                        _frames = _mesh.Frames;
                    }
                }
            }
        }

        /// <summary>
        /// Draws nothing while no mesh is set.
        /// </summary>
        public unsafe void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IPrimitiveBatcher batcher)
        {
            if (_mesh != null)
            {
                var indices = _mesh.Indices;
                var indice_count = indices.Length;

                batcher.PrepareBatch(_mesh.PrimitiveType, _mesh.Texture, indice_count, _mesh.Vertices.Length);
                var buffer = batcher.AllocBuffer(indice_count, _mesh.Vertices.Length);

                // Each mesh index is moved past the vertices already in the batch: with indices 0,
                // 1, 2 and BaseVertex 40 the buffer gets 40, 41, 42. The sum is cast to ushort, so
                // it has to stay below 65536.
                ushort* ptr = (ushort*)((IntPtr)buffer.Indices).ToPointer();
                ushort bv = (ushort)buffer.BaseVertex;
                for (int i = 0; i < indices.Length; i++)
                {
                    *ptr++ = (ushort)(indices[i] + bv);
                }

                // Amount 0, or equal frames, uses FromFrame; Amount 1 uses ToFrame; anything else,
                // such as 0.25, goes to InterpolateFrame with the whole MeshFrame.
                if (MeshFrame.Amount == 0.0f || MeshFrame.FromFrame == MeshFrame.ToFrame)
                {
                    SetFrame(buffer.Vertices, ref position, ref origin, ref transform, ref color, MeshFrame.FromFrame);
                }
                else if (MeshFrame.Amount == 1.0f)
                {
                    SetFrame(buffer.Vertices, ref position, ref origin, ref transform, ref color, MeshFrame.ToFrame);
                }
                else
                {
                    InterpolateFrame(buffer.Vertices, ref position, ref origin, ref transform, ref color, ref MeshFrame);
                }
            }
        }
    }
}
