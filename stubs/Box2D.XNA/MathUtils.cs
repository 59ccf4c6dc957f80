// Stands in for Box2D.XNA's MathUtils and Transform: the clamp the game calls and a body's
// placement (origin and rotation) that shapes are moved by.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public static class MathUtils
	{
		public static float Clamp(float a, float low, float high)
		{
			return Math.Max(low, Math.Min(a, high));
		}
	}


	public struct Transform
	{
		internal Vector2 Position;
		internal float Cos;
		internal float Sin;


		internal Transform(Vector2 position, float angle)
		{
			Position = position;
			Cos = (float)Math.Cos(angle);
			Sin = (float)Math.Sin(angle);
		}


		internal Vector2 Rotate(Vector2 v)
		{
			return new Vector2(Cos * v.X - Sin * v.Y, Sin * v.X + Cos * v.Y);
		}


		internal Vector2 Apply(Vector2 v)
		{
			return Position + Rotate(v);
		}
	}
}
