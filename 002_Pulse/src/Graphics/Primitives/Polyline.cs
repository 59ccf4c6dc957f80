/*
 * Turns a list of points into a thick line made of one four-vertex quad per consecutive pair of
 * points. Each quad shifts both endpoints half the width to either side, using an offset rotated
 * by the segment angle. Update builds all the quads, then Correct moves the shared corners of
 * neighbouring quads to where their side edges cross; a closed line also joins the last quad to
 * the first. The result is a flat vertex array with four vertices per segment.
 */
using System.Collections.Generic;

namespace Pulse.Graphics.Primitives
{
    /// <summary>
    /// gets an array of data and draws a multiline with specified thickness through those data
    /// </summary>
    struct PolylineItem
    {
        public VertexPosition2DColorTexture Vertex0;
        public VertexPosition2DColorTexture Vertex1;
        public VertexPosition2DColorTexture Vertex2;
        public VertexPosition2DColorTexture Vertex3;

        public PolylineItem(PolylineDataItem fromItem, PolylineDataItem toItem, float width)
        {
            var angle = fromItem.AngleTo(toItem);
            var rotate = Matrix2D.CreateRotation(angle);
            var halfWidth = width / 2;

            // The whole quad takes the start point's colour. U runs from 0 to 1 along the segment
            // and V from 0 to 1 across it.
            Vertex0.Color                    = Vertex1.Color = Vertex2.Color = Vertex3.Color = fromItem.Color;
            Vertex0.TextureCoordinates.X     = 0.0f;
            Vertex0.TextureCoordinates.Y     = 0.0f;
            Vertex1.TextureCoordinates.X     = 0.0f;
            Vertex1.TextureCoordinates.Y     = 1.0f;
            Vertex2.TextureCoordinates.X     = 1.0f;
            Vertex2.TextureCoordinates.Y     = 1.0f;
            Vertex3.TextureCoordinates.X     = 1.0f;
            Vertex3.TextureCoordinates.Y     = 0.0f;

            // The side offset is (0, halfWidth) rotated by the segment angle. For example, a
            // segment from (0,0) to (10,0) with width 2 has angle 0 and offset (0,1), giving
            // corners (0,−1), (0,1), (10,1), (10,−1).
            var offset = new Vector2D(0, halfWidth);
            Matrix2D.Multiply(ref rotate, ref offset, out offset);
            Vertex0.Position.X = fromItem.Point.X - offset.X;
            Vertex0.Position.Y = fromItem.Point.Y - offset.Y;
            Vertex1.Position.X = fromItem.Point.X + offset.X;
            Vertex1.Position.Y = fromItem.Point.Y + offset.Y;
            Vertex2.Position.X = toItem.Point.X + offset.X;
            Vertex2.Position.Y = toItem.Point.Y + offset.Y;
            Vertex3.Position.X = toItem.Point.X - offset.X;
            Vertex3.Position.Y = toItem.Point.Y - offset.Y;
        }
    }

    public class Polyline
    {
        public readonly float Width;
        VertexPosition2DColorTexture[] _vertices;
        readonly bool _isClosed;

        public Polyline(float lineWidth, bool isClosed = false, params PolylineDataItem[] dataItems)
        {
            Width = lineWidth;
            _isClosed = isClosed;
            Update(dataItems);
        }

        public Polyline(IReadOnlyList<PolylineDataItem> data, float lineWidth, bool isClosed = false)
        {
            Width = lineWidth;
            _isClosed = isClosed;
            Update(data);
        }

        public VertexPosition2DColorTexture[] Vertices { get { return _vertices; } }

        public IReadOnlyList<PolylineDataItem> Data { set { Update(value); } }

        void Update(IReadOnlyList<PolylineDataItem> data)
        {
            // n points give n − 1 segments. A single point gives no quads and an empty vertex
            // array; an empty list makes the length −1, and the allocation throws.
            var length = data.Count - 1;
            var items = new PolylineItem[length];

            for (var i = 0; i < length; ++i)
            {
                items[i] = new PolylineItem(data[i], data[i + 1], Width);
            }

            // correct
            for (var i = 0; i < length - 1; ++i)
            {
                // Pairs are corrected in order, and each call moves the end corners of item i and
                // the start corners of item i + 1.
                Correct(ref items[i], ref items[i + 1]);
            }

            // With a single segment the quad is paired with itself; its edges are parallel, so
            // nothing moves.
            if (_isClosed && length > 0)
            {
                Correct(ref items[length - 1], ref items[0]);
            }

            // Vertices are stored V0, V1, V2, V3 for each segment in turn; for example, three
            // points give two segments and eight vertices.
            _vertices = new VertexPosition2DColorTexture[length * 4];

            for (var i = 0; i < length; ++i)
            {
                _vertices[i * 4] = items[i].Vertex0;
                _vertices[i * 4 + 1] = items[i].Vertex1;
                _vertices[i * 4 + 2] = items[i].Vertex2;
                _vertices[i * 4 + 3] = items[i].Vertex3;
            }
        }

        /// <summary>
        /// find and fix intersect points
        /// </summary>
        static void Correct(ref PolylineItem first, ref PolylineItem second)
        {
            Vector2D intersec;

            // The edges are treated as infinite lines. The V1–V2 sides are joined at their
            // crossing first, and the V0–V3 sides are joined only when that succeeded. Parallel
            // sides leave both quads as they are.
            if (Intersection(first.Vertex1.Position, first.Vertex2.Position, second.Vertex1.Position, second.Vertex2.Position, out intersec))
            {
                first.Vertex2.Position = second.Vertex1.Position = intersec;

                if (Intersection(first.Vertex0.Position, first.Vertex3.Position, second.Vertex0.Position, second.Vertex3.Position, out intersec))
                {
                    first.Vertex3.Position = second.Vertex0.Position = intersec;
                }
            }
        }

        /// <summary>
        /// Computes the line–line intersection from 2×2 determinants. den is zero for parallel or
        /// coincident lines, which returns false with the point (0,0). For example, (0,0)–(2,2)
        /// against (0,2)–(2,0) gives den −8, nx −8 and ny −8, so the point is (1,1).
        /// </summary>
        static bool Intersection(Vector2D startA, Vector2D endA, Vector2D startB, Vector2D endB, out Vector2D intersec)
        {
            intersec = new Vector2D();

            var den = (startA.X - endA.X) * (startB.Y - endB.Y) - (startA.Y - endA.Y) * (startB.X - endB.X);

            if (den != 0)
            {
                var nx = (startA.X * endA.Y - startA.Y * endA.X) * (startB.X - endB.X) - (startA.X - endA.X) * (startB.X * endB.Y - startB.Y * endB.X);
                var ny = (startA.X * endA.Y - startA.Y * endA.X) * (startB.Y - endB.Y) - (startA.Y - endA.Y) * (startB.X * endB.Y - startB.Y * endB.X);

                intersec.X = nx / den;
                intersec.Y = ny / den;

                return true;
            }

            return false;
        }
    }
}
