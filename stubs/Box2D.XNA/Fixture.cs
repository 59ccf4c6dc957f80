// Stands in for Box2D.XNA's Fixture and FixtureDef: a shape on a body with its density, friction,
// restitution and sensor flag.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class FixtureDef
	{
		public Shape shape;
		public float density;
		public float friction = 0.2f;
		public float restitution;
		public bool isSensor;
	}


	public class Fixture
	{
		private readonly Body _body;
		internal readonly Shape Shape;
		internal readonly float Density;
		internal readonly float Friction;
		internal readonly float Restitution;
		internal readonly bool IsSensor;


		internal Fixture(Body body, FixtureDef def)
		{
			_body = body;
			Shape = def.shape;
			Density = def.density;
			Friction = def.friction;
			Restitution = def.restitution;
			IsSensor = def.isSensor;
		}


		public Body GetBody()
		{
			return _body;
		}
	}
}
