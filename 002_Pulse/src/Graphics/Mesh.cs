/*
 * Mesh geometry (primitive type, indices, vertices and per-frame vector arrays) bound to one
 * texture. The constructor calls AddReference on that texture and managed disposal calls Release,
 * so each Mesh holds one reference for its lifetime. The arrays are stored as passed.
 */
namespace Pulse.Graphics
{
    public class Mesh : DisposableResource
    {
        public readonly PrimitiveType PrimitiveType;
        public readonly int[] Indices;
        public readonly MeshVertex[] Vertices;
        public readonly Texture2D Texture;
        public readonly Vector2D[][] Frames;

        public Mesh(Texture2D texture, PrimitiveType primitiveType, int[] indices, MeshVertex[] vertices, Vector2D[][] frames)
        {
            Texture = texture; Texture.AddReference();
            PrimitiveType = primitiveType;
            Indices = indices;
            Vertices = vertices;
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
