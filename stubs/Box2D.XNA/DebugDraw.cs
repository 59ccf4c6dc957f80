// Stands in for Box2D.XNA's DebugDraw and FixedArray8: the drawing callbacks that a debug view
// implements, and the fixed array of polygon corners it is handed.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public abstract class DebugDraw
	{
		public abstract void DrawPolygon(ref FixedArray8<Vector2> vertices, int count, Color color);

		public abstract void DrawSolidPolygon(ref FixedArray8<Vector2> vertices, int count, Color color);

		public abstract void DrawCircle(Vector2 center, float radius, Color color);

		public abstract void DrawSolidCircle(Vector2 center, float radius, Vector2 axis, Color color);

		public abstract void DrawSegment(Vector2 p1, Vector2 p2, Color color);

		public abstract void DrawTransform(ref Transform xf);
	}


	public struct FixedArray8<T>
	{
		private T _item0, _item1, _item2, _item3, _item4, _item5, _item6, _item7;


		public T this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return _item0;
					case 1: return _item1;
					case 2: return _item2;
					case 3: return _item3;
					case 4: return _item4;
					case 5: return _item5;
					case 6: return _item6;
					case 7: return _item7;
					default: throw new System.IndexOutOfRangeException();
				}
			}
			set
			{
				switch (index)
				{
					case 0: _item0 = value; break;
					case 1: _item1 = value; break;
					case 2: _item2 = value; break;
					case 3: _item3 = value; break;
					case 4: _item4 = value; break;
					case 5: _item5 = value; break;
					case 6: _item6 = value; break;
					case 7: _item7 = value; break;
					default: throw new System.IndexOutOfRangeException();
				}
			}
		}
	}
}
