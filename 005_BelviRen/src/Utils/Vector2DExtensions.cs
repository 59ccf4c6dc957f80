using Microsoft.Xna.Framework;
using Pulse;

namespace BelviRen.Utils
{
    /// <summary>
    ///     Helper/extension class. Converts Pulse's Vector2D to Box2D's Vector2 with pixel/meter conversion.
    /// </summary>
    public static class Vector2DExtensions
    {
        public static Vector2 ToBox2DVector(this Vector2D vector)
        {
            // 100 pixels per meter: (250, 40) becomes (2.5, 0.4).
            return new Vector2(vector.X * 0.01f, vector.Y * 0.01f);
        }
    }
}
