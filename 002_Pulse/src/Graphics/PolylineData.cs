/*
 * Point-and-colour items that Polyline turns into thick segments, plus containers that group items
 * into lines and lines into sheets. The params constructors keep the array they receive rather
 * than a copy.
 */
using System;

namespace Pulse.Graphics
{
    public struct PolylineDataItem
    {
        public Vector2D Point;
        public Color Color;

        public PolylineDataItem(Vector2D point)
            : this(point, Color.White)
        {
        }

        public PolylineDataItem(Vector2D point, Color color)
        {
            Point = point;
            Color = color;
        }

        public float DestinationTo(Vector2D other)
        {
            return Vector2D.Distance(Point, other);
        }

        public float DestinationTo(PolylineDataItem other)
        {
            return DestinationTo(other.Point);
        }

        public float AngleTo(Vector2D other)
        {
            // The vertical case is answered directly: −π/2 when this point's Y is larger,
            // otherwise +π/2. For example, (0,5) to (0,2) gives −π/2, and two identical points
            // give +π/2.
            if (other.X == Point.X)
            {
                return Point.Y > other.Y ? -MathHelper.PiOver2 : MathHelper.PiOver2;
            }

            // Result in radians; for example, (0,0) to (1,1) gives π/4.
            return (float)Math.Atan2(other.Y - Point.Y, other.X - Point.X);
        }

        public float AngleTo(PolylineDataItem other)
        {
            return AngleTo(other.Point);
        }
    }

    public struct PolylineData
    {
        public readonly PolylineDataItem[] Points;

        public PolylineData(params PolylineDataItem[] args)
        {
            Points = args;
        }
    }

    public class PolylineSheet
    {
        public readonly PolylineData[] Lines;

        public PolylineSheet(params PolylineData[] args)
        {
            Lines = args;
        }
    }
}
