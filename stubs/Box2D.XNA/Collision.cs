// Stands in for Box2D.XNA's narrow phase and Manifold: a separating-axis test between two placed
// shapes that gives whether they overlap, the contact normal and how deep they overlap.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	/// <summary>
	/// The contact's manifold of the last step, handed to PreSolve; nothing reads its points.
	/// </summary>
	public struct Manifold
	{
	}


	public struct WorldManifold
	{
		/// <summary>
		/// The contact normal from fixture A towards fixture B, in world coordinates; left zero for
		/// sensor contacts, which have no manifold.
		/// </summary>
		public Vector2 _normal;
	}


	internal static class Collision
	{
		/// <summary>
		/// Shapes that only touch count as overlapping. The normal is the world axis of least
		/// overlap, pointing from A towards B.
		/// </summary>
		internal static bool Overlap(Shape a, Transform xfA, Shape b, Transform xfB, out Vector2 normal, out float penetration)
		{
			Vector2[] va = Place(a, xfA);
			Vector2[] vb = Place(b, xfB);
			var axes = new List<Vector2>();
			AddFaceAxes(va, axes);
			AddFaceAxes(vb, axes);
			if (va.Length == 1)
				AddPointAxis(va[0], vb, axes);
			if (vb.Length == 1)
				AddPointAxis(vb[0], va, axes);
			// Two circles on one centre have no axis between them; any direction parts them.
			if (axes.Count == 0)
				axes.Add(Vector2.UnitY);

			normal = Vector2.Zero;
			penetration = float.MaxValue;
			foreach (Vector2 axis in axes)
			{
				float minA, maxA, minB, maxB;
				Project(va, a._radius, axis, out minA, out maxA);
				Project(vb, b._radius, axis, out minB, out maxB);
				float forward = maxA - minB;
				float backward = maxB - minA;
				float overlap = Math.Min(forward, backward);
				if (overlap < 0)
					return false;
				if (overlap < penetration)
				{
					penetration = overlap;
					normal = forward <= backward ? axis : -axis;
				}
			}
			return true;
		}


		private static Vector2[] Place(Shape shape, Transform xf)
		{
			Vector2[] local = shape.Vertices;
			var world = new Vector2[local.Length];
			for (int i = 0; i < local.Length; i++)
				world[i] = xf.Apply(local[i]);
			return world;
		}


		/// <summary>
		/// A polygon's edge normals; for an edge, its normal and its direction.
		/// </summary>
		private static void AddFaceAxes(Vector2[] vertices, List<Vector2> axes)
		{
			if (vertices.Length == 2)
			{
				Vector2 d = vertices[1] - vertices[0];
				if (d.LengthSquared() == 0)
					return;
				d.Normalize();
				axes.Add(new Vector2(d.Y, -d.X));
				axes.Add(d);
				return;
			}
			if (vertices.Length < 3)
				return;
			for (int i = 0; i < vertices.Length; i++)
			{
				Vector2 d = vertices[(i + 1) % vertices.Length] - vertices[i];
				if (d.LengthSquared() == 0)
					continue;
				d.Normalize();
				axes.Add(new Vector2(d.Y, -d.X));
			}
		}


		/// <summary>
		/// For a circle: the axis from its centre to the other shape's nearest point.
		/// </summary>
		private static void AddPointAxis(Vector2 center, Vector2[] others, List<Vector2> axes)
		{
			Vector2 nearest = Vector2.Zero;
			float best = float.MaxValue;
			foreach (Vector2 v in others)
			{
				float d = Vector2.DistanceSquared(center, v);
				if (d < best)
				{
					best = d;
					nearest = v;
				}
			}
			if (best == 0 || best == float.MaxValue)
				return;
			Vector2 axis = nearest - center;
			axis.Normalize();
			axes.Add(axis);
		}


		private static void Project(Vector2[] vertices, float radius, Vector2 axis, out float min, out float max)
		{
			min = float.MaxValue;
			max = float.MinValue;
			foreach (Vector2 v in vertices)
			{
				float p = Vector2.Dot(v, axis);
				min = Math.Min(min, p);
				max = Math.Max(max, p);
			}
			min -= radius;
			max += radius;
		}
	}
}
