/*
 * Value type for a two-float vector used in positions and offsets. Each basic arithmetic step
 * exists as a by-value method or operator that returns a new vector. Add, Subtract and Multiply
 * also have ref/out overloads that write the result into a caller's variable. The interpolations
 * call MathHelper once per component with the same amount, and equality compares the components
 * exactly.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Two-dimensional vector of floats; the static ref overloads avoid copies in per-frame code.
    /// </summary>
    public struct Vector2D : IEquatable<Vector2D>
    {
        /// <summary>
        /// Public mutable fields, so the out overloads can fill a result field by field and callers
        /// may change a vector in place.
        /// </summary>
        public float X;
        public float Y;

        /// <summary>
        /// Static readonly, so the fields of Zero and One cannot be assigned through these names.
        /// </summary>
        public static readonly Vector2D Zero = new Vector2D(0f, 0f);
        public static readonly Vector2D One = new Vector2D(1f, 1f);
        /// <summary>
        /// A delegate made once, so a caller that takes a Func can reuse it instead of building a
        /// new delegate from the method group each time.
        /// </summary>
        public static readonly Func<Vector2D, Vector2D, float, Vector2D> LinearInterpolationDelegate = LinearInterpolation;

        public Vector2D(float x, float y)
        {
            X = x;
            Y = y;
        }

        public Vector2D(Point point)
        {
            X = point.X;
            Y = point.Y;
        }

        public static Vector2D Add(Vector2D value1, Vector2D value2)
        {
            return new Vector2D(value1.X + value2.X, value1.Y + value2.Y);
        }

        /// <summary>
        /// Each component is read before it is written, so result may be the same variable as
        /// value1 or value2; (1,2) plus (3,4) gives (4,6).
        /// </summary>
        public static void Add(ref Vector2D value1, ref Vector2D value2, out Vector2D result)
        {
            result.X = value1.X + value2.X;
            result.Y = value1.Y + value2.Y;
        }

        public static Vector2D Subtract(Vector2D value1, Vector2D value2)
        {
            return new Vector2D(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static void Subtract(ref Vector2D value1, ref Vector2D value2, out Vector2D result)
        {
            result.X = value1.X - value2.X;
            result.Y = value1.Y - value2.Y;
        }

        public static Vector2D Multiply(Vector2D value, float scale)
        {
            return new Vector2D(value.X * scale, value.Y * scale);
        }

        /// <summary>
        /// Scales both components by the same factor; (2,-3) with scale 0.5 gives (1,-1.5).
        /// </summary>
        public static void Multiply(ref Vector2D value, float scale, out Vector2D result)
        {
            result.X = value.X * scale;
            result.Y = value.Y * scale;
        }

        /// <summary>
        /// Euclidean length computed in double and cast back to float; (3,4) gives 5.
        /// </summary>
        public float Length()
        {
            return (float)Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// Computes the length of the difference without building a temporary vector; (1,1) and
        /// (4,5) give dx -3, dy -4, distance 5.
        /// </summary>
        public static float Distance(Vector2D value1, Vector2D value2)
        {
            float dx = value1.X - value2.X;
            float dy = value1.Y - value2.Y;
            return (float)Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Unit vector of the same direction; the zero vector gives NaN components.
        /// </summary>
        public static void Normalize(ref Vector2D value, out Vector2D result)
        {
            // The length is taken before either component is written, so value and result may be
            // the same variable; (3,4) gives length 5 and result (0.6,0.8).
            float length = (float)Math.Sqrt(value.X * value.X + value.Y * value.Y);
            result.X = value.X / length;
            result.Y = value.Y / length;
        }

        public static Vector2D LinearInterpolation(Vector2D value1, Vector2D value2, float amount)
        {
            return new Vector2D(MathHelper.LinearInterpolation(value1.X, value2.X, amount), MathHelper.LinearInterpolation(value1.Y, value2.Y, amount));
        }

        /// <summary>
        /// Catmull-Rom curve between value1 and value2, per component.
        /// </summary>
        public static Vector2D CubicInterpolation(Vector2D value0, Vector2D value1, Vector2D value2, Vector2D value3, float amount)
        {
            return new Vector2D(MathHelper.CubicInterpolation(value0.X, value1.X, value2.X, value3.X, amount),
                MathHelper.CubicInterpolation(value0.Y, value1.Y, value2.Y, value3.Y, amount));
        }

        /// <summary>
        /// Point of the cubic Bezier curve p0..p3 at t, per component.
        /// </summary>
        public static void CubicBezieInterpolation(ref Vector2D p0, ref Vector2D p1, ref Vector2D p2, ref Vector2D p3, float t, out Vector2D result)
        {
            result.X = MathHelper.CubicBezierInterpolation(p0.X, p1.X, p2.X, p3.X, t);
            result.Y = MathHelper.CubicBezierInterpolation(p0.Y, p1.Y, p2.Y, p3.Y, t);
        }

        public static Vector2D operator +(Vector2D value1, Vector2D value2)
        {
            return new Vector2D(value1.X + value2.X, value1.Y + value2.Y);
        }

        public static Vector2D operator -(Vector2D value1, Vector2D value2)
        {
            return new Vector2D(value1.X - value2.X, value1.Y - value2.Y);
        }

        public static Vector2D operator -(Vector2D value)
        {
            return new Vector2D(-value.X, -value.Y);
        }

        /// <summary>
        /// Component-wise product.
        /// </summary>
        public static Vector2D operator *(Vector2D value1, Vector2D value2)
        {
            // Multiplies matching components and is not a dot product; (2,3) times (4,5) gives
            // (8,15).
            return new Vector2D(value1.X * value2.X, value1.Y * value2.Y);
        }

        public static Vector2D operator *(Vector2D value, float scale)
        {
            return new Vector2D(value.X * scale, value.Y * scale);
        }

        /// <summary>
        /// Same result as the vector-first form, so the scale may stand on either side.
        /// </summary>
        public static Vector2D operator *(float scale, Vector2D value)
        {
            return new Vector2D(value.X * scale, value.Y * scale);
        }

        public static Vector2D operator /(Vector2D value, float divider)
        {
            // Float division does not throw, so a zero divider yields infinite or NaN components.
            return new Vector2D(value.X / divider, value.Y / divider);
        }

        public static bool operator ==(Vector2D value1, Vector2D value2)
        {
            // Exact float comparison with no tolerance; since NaN never equals NaN, a vector
            // holding NaN is not equal to itself.
            return value1.X == value2.X && value1.Y == value2.Y;
        }

        public static bool operator !=(Vector2D value1, Vector2D value2)
        {
            return !(value1 == value2);
        }

        public bool Equals(Vector2D other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            // Only a boxed Vector2D can match; null or any other type gives false.
            return obj is Vector2D && Equals((Vector2D)obj);
        }

        public override int GetHashCode()
        {
            // Y's hash is scaled by 397 before the XOR, so (1,2) and (2,1) generally hash
            // differently.
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }

        public override string ToString()
        {
            // The doubled braces print literal braces, so (1,2) formats as {X:1 Y:2}.
            return string.Format("{{X:{0} Y:{1}}}", X, Y);
        }
    }
}
