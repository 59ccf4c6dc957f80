/*
 * Builds a ring as a triangle list. For each of segments angles it places an outer vertex at
 * radius and an inner one at radius − width, interleaved so that vertex 2k is outer and vertex 2k
 * + 1 is inner. Each segment joins its pair of vertices to the next pair with two triangles.
 */
namespace Pulse.Graphics.Primitives
{
    public class Thor
    {
        public static readonly PrimitiveType PrimitiveType = PrimitiveType.TriangleList;

        public readonly ushort[] Indices;
        public readonly Vector2D[] Vertices;

        public Thor(int radius, int width, int segments)
        {
            Indices = new ushort[segments * 6];
            int i = 0;

            int j = 0;

            for (; j < segments - 1; ++j)
            {
                Indices[i++] = (ushort)(j * 2);         //0
                Indices[i++] = (ushort)(j * 2 + 1);     //1
                Indices[i++] = (ushort)(j * 2 + 2);     //2

                Indices[i++] = (ushort)(j * 2 + 1);     //1
                Indices[i++] = (ushort)(j * 2 + 2);     //2
                Indices[i++] = (ushort)(j * 2 + 3);     //3
            }

            // The last segment wraps to vertices 0 and 1 instead. With segments = 3, j is 2 here,
            // and the indices are 4,5,0 and 5,0,1.
            Indices[i++] = (ushort)(j * 2);             //0
            Indices[i++] = (ushort)(j * 2 + 1);         //1
            Indices[i++] = 0;
            Indices[i++] = (ushort)(j * 2 + 1);
            Indices[i++] = 0;
            Indices[i] = 1;
            

            Vertices = new Vector2D[segments * 2];

            float segmentSize = MathHelper.TwoPi / segments;
            float angle = 0;

            // A width larger than radius makes this negative, which puts the inner vertices on the
            // opposite side of the centre.
            float innerRadius = radius - width;

            i = 0;
            j = 0;

            for (; j < segments; ++j)
            {
                var sin = MathHelper.Sin(angle);
                var cos = MathHelper.Cos(angle);

                Vertices[i].X = -sin * radius;
                Vertices[i++].Y = cos * radius;
                Vertices[i].X = -sin * innerRadius;
                Vertices[i++].Y = cos * innerRadius;

                angle += segmentSize;
            }
        }
    }
}
