// Stands in for Box2D.XNA's shapes that the game makes: boxes (PolygonShape.SetAsBox), line walls
// (EdgeShape) and circles (CircleShape), with what collision and mass need from each.
using System;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public abstract class Shape
	{
		/// <summary>
		/// A circle's radius; boxes and edges have none here.
		/// </summary>
		public float _radius;


		/// <summary>
		/// The shape's points in body space: a polygon's corners, an edge's two ends, a circle's centre.
		/// </summary>
		internal abstract Vector2[] Vertices { get; }

		internal abstract float Area { get; }

		internal abstract Vector2 Centroid { get; }
	}


	public class PolygonShape : Shape
	{
		private Vector2[] _vertices = new Vector2[0];


		/// <summary>
		/// A box of half-extents hx and hy, centred on center and turned by angle.
		/// </summary>
		public void SetAsBox(float hx, float hy, Vector2 center, float angle)
		{
			var xf = new Transform(center, angle);
			_vertices = new[]
			{
				xf.Apply(new Vector2(-hx, -hy)),
				xf.Apply(new Vector2(hx, -hy)),
				xf.Apply(new Vector2(hx, hy)),
				xf.Apply(new Vector2(-hx, hy))
			};
		}


		internal override Vector2[] Vertices
		{
			get { return _vertices; }
		}

		internal override float Area
		{
			get { return Math.Abs(SignedArea()); }
		}

		internal override Vector2 Centroid
		{
			get
			{
				float area = SignedArea();
				if (area == 0)
					return Vector2.Zero;
				Vector2 c = Vector2.Zero;
				for (int i = 0; i < _vertices.Length; i++)
				{
					Vector2 a = _vertices[i];
					Vector2 b = _vertices[(i + 1) % _vertices.Length];
					c += (a + b) * (a.X * b.Y - b.X * a.Y);
				}
				return c / (6 * area);
			}
		}


		private float SignedArea()
		{
			float sum = 0;
			for (int i = 0; i < _vertices.Length; i++)
			{
				Vector2 a = _vertices[i];
				Vector2 b = _vertices[(i + 1) % _vertices.Length];
				sum += a.X * b.Y - b.X * a.Y;
			}
			return sum * 0.5f;
		}
	}


	public class EdgeShape : Shape
	{
		private readonly Vector2[] _vertices = new Vector2[2];


		public void Set(Vector2 v1, Vector2 v2)
		{
			_vertices[0] = v1;
			_vertices[1] = v2;
		}


		internal override Vector2[] Vertices
		{
			get { return _vertices; }
		}

		internal override float Area
		{
			get { return 0; }
		}

		internal override Vector2 Centroid
		{
			get { return (_vertices[0] + _vertices[1]) * 0.5f; }
		}
	}


	public class CircleShape : Shape
	{
		private static readonly Vector2[] CenterOnly = { Vector2.Zero };


		internal override Vector2[] Vertices
		{
			get { return CenterOnly; }
		}

		internal override float Area
		{
			get { return (float)Math.PI * _radius * _radius; }
		}

		internal override Vector2 Centroid
		{
			get { return Vector2.Zero; }
		}
	}
}
