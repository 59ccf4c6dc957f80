/*
 * Skinned mesh data (indices, skinned and bone vertices, and per-frame vector arrays) bound to a
 * texture. The mesh adds a reference to that texture on construction and releases it on managed
 * disposal.
 */
namespace Pulse.Graphics
{
    public class SkinnedMesh : DisposableResource
    {
        public readonly PrimitiveType PrimitiveType;
        public readonly int[] Indices;
        public readonly SkinnedMeshVertex[] SkinnedMeshVertices;
        public readonly BoneVertex[] BoneVertices;
        /// <summary>
        /// Unlike the other fields, Texture is assignable, and Dispose releases whichever texture
        /// it holds at that time.
        /// </summary>
        public Texture2D Texture;
        public readonly Vector2D[][] Frames;

        public SkinnedMesh(Texture2D texture, PrimitiveType primitiveType, int[] indices, SkinnedMeshVertex[] skinnedMeshVertices, BoneVertex[] boneVertices, Vector2D[][] frames)
        {
            Texture = texture; Texture.AddReference();
            PrimitiveType = primitiveType;
            Indices = indices;
            SkinnedMeshVertices = skinnedMeshVertices;
            BoneVertices = boneVertices;
            Frames = frames;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Texture.Release();
            }

            base.Dispose(disposing);
        }
    }
}
