/*
 * Builds a filled circle as a fan of triangles stored as a list. Every triangle shares vertex 0
 * and takes two neighbouring rim vertices, so segments = 5 gives 0,1,2, 0,2,3, 0,3,4. All vertices
 * lie on the rim, starting at (0, radius).
 */
namespace Pulse.Graphics.Primitives
{
    public class FilledCircle
    {
        public static readonly PrimitiveType PrimitiveType = PrimitiveType.TriangleList;

        public readonly ushort[] Indices;
        public readonly Vector2D[] Vertices;

        public FilledCircle(int radius, int segments)
        {
            // segments = 2 gives no triangles; anything lower makes the array length negative and
            // the allocation throws.
            Indices = new ushort[(segments - 2) * 3];
            int i = 0;

            for (int j = 0; j < segments - 2; ++j)
            {
                Indices[i++] = 0;
                Indices[i++] = (ushort)(j + 1);
                Indices[i++] = (ushort)(j + 2);
            }

            Vertices = new Vector2D[segments];

            float segmentSize = MathHelper.TwoPi / segments;
            float angle = 0;

            for (int k = 0; k < segments; ++k)
            {
                Vertices[k].X = -MathHelper.Sin(angle) * radius;
                Vertices[k].Y = MathHelper.Cos(angle) * radius;

                angle += segmentSize;
            }
        }
    }
}
