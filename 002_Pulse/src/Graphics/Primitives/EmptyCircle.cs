/*
 * Builds a circle outline around the origin as a line list. There are segments vertices at equal
 * angular steps, the first at (0, radius) because X is −sin·radius and Y is cos·radius.
 * Neighbouring vertices are joined by index pairs (j, j+1).
 */
namespace Pulse.Graphics.Primitives
{
    public class EmptyCircle
    {
        public static readonly PrimitiveType PrimitiveType = PrimitiveType.LineList;
        public readonly ushort[] Indices;
        public readonly Vector2D[] Vertices;

        public EmptyCircle(int radius, int segments)
        {
            Indices = new ushort[segments * 2];

            int i = 0;
            int j = 0;

            for (; j < segments - 1; ++j)
            {
                Indices[i++] = (ushort)j;
                Indices[i++] = (ushort)(j + 1);
            }

            // Only the first half of the closing pair is written; the second slot keeps its
            // default 0. For example, segments = 4 yields 0,1,1,2,2,3,3,0.
            Indices[i] = (ushort)j;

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
