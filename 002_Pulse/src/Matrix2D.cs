using System;

namespace Pulse
{
    /// <summary>
    /// 2x2 matrix (rotation, skew and scale; positions are kept apart). Rows are (A, B) and (C, D),
    /// so a vector v maps to (A*v.X + B*v.Y, C*v.X + D*v.Y).
    /// </summary>
    public struct Matrix2D
    {
        public float A;
        public float B;
        public float C;
        public float D;

        public static readonly Matrix2D Identity = new Matrix2D(1f, 0f, 0f, 1f);

        public Matrix2D(float a, float b, float c, float d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }

        public static Matrix2D CreateRotation(float angle)
        {
            Matrix2D result;
            CreateSkew(angle, angle, out result);
            return result;
        }

        public static Matrix2D CreateScale(Vector2D scale)
        {
            return new Matrix2D(scale.X, 0f, 0f, scale.Y);
        }

        /// <summary>
        /// The X axis turns by skewY and the Y axis by skewX (radians); equal angles give a rotation.
        /// </summary>
        public static void CreateSkew(float skewX, float skewY, out Matrix2D result)
        {
            result.A = (float)Math.Cos(skewY);
            result.C = (float)Math.Sin(skewY);
            result.B = -(float)Math.Sin(skewX);
            result.D = (float)Math.Cos(skewX);
        }

        /// <summary>
        /// Scales the matrix's axes: the same as multiplying by a scale matrix on the right.
        /// </summary>
        public static void Scale(ref Matrix2D matrix, ref Vector2D scale)
        {
            matrix.A *= scale.X;
            matrix.C *= scale.X;
            matrix.B *= scale.Y;
            matrix.D *= scale.Y;
        }

        public static void Multiply(ref Matrix2D matrix1, ref Matrix2D matrix2, out Matrix2D result)
        {
            float a = matrix1.A * matrix2.A + matrix1.B * matrix2.C;
            float b = matrix1.A * matrix2.B + matrix1.B * matrix2.D;
            float c = matrix1.C * matrix2.A + matrix1.D * matrix2.C;
            float d = matrix1.C * matrix2.B + matrix1.D * matrix2.D;
            result.A = a;
            result.B = b;
            result.C = c;
            result.D = d;
        }

        public static Vector2D Multiply(Matrix2D matrix, Vector2D vector)
        {
            Vector2D result;
            Multiply(ref matrix, ref vector, out result);
            return result;
        }

        public static void Multiply(ref Matrix2D matrix, ref Vector2D vector, out Vector2D result)
        {
            float x = matrix.A * vector.X + matrix.B * vector.Y;
            float y = matrix.C * vector.X + matrix.D * vector.Y;
            result.X = x;
            result.Y = y;
        }

        /// <summary>
        /// Zero when the matrix has no inverse.
        /// </summary>
        public float Determinant()
        {
            return A * D - B * C;
        }

        public static Matrix2D Invert(Matrix2D matrix)
        {
            Matrix2D result;
            Invert(ref matrix, out result);
            return result;
        }

        /// <summary>
        /// Inverse matrix; a singular matrix gives infinite or NaN entries.
        /// </summary>
        public static void Invert(ref Matrix2D matrix, out Matrix2D result)
        {
            float invDet = 1f / (matrix.A * matrix.D - matrix.B * matrix.C);
            float a = matrix.D * invDet;
            float b = -matrix.B * invDet;
            float c = -matrix.C * invDet;
            float d = matrix.A * invDet;
            result.A = a;
            result.B = b;
            result.C = c;
            result.D = d;
        }
    }
}
