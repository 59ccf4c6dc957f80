// Stands in for Box2D.XNA's Body, BodyDef and BodyType: a body's placement, velocity, mass from its
// fixtures, and the forces and impulses applied to it. Bodies here turn only by SetTransform: the
// game's moving bodies are all fixedRotation, so angular motion is left out.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public enum BodyType
	{
		Static,
		Kinematic,
		Dynamic
	}


	public class BodyDef
	{
		public BodyType type;
		public Vector2 position;
		// The world here never puts bodies to sleep and has no continuous collision, so these two
		// keep the game's choice without changing a step.
		public bool allowSleep = true;
		public bool bullet;
		public bool fixedRotation;
	}


	public class Body
	{
		internal readonly List<Fixture> Fixtures = new List<Fixture>();
		internal readonly BodyType Type;
		internal World World;
		internal Vector2 LinearVelocity;
		internal Vector2 Force;
		internal float LinearDamping;
		internal float Mass;
		internal float InvMass;
		private Vector2 _position;
		private float _angle;
		private Vector2 _localCenter;
		private object _userData;


		internal Body(World world, BodyDef def)
		{
			World = world;
			Type = def.type;
			_position = def.position;
			// A dynamic body always has mass, 1 until its fixtures give it one.
			if (Type == BodyType.Dynamic)
			{
				Mass = 1;
				InvMass = 1;
			}
		}


		/// <summary>
		/// The body's origin in world space.
		/// </summary>
		public Vector2 Position
		{
			get { return _position; }
			set { SetTransform(value, _angle); }
		}

		internal Transform Transform
		{
			get { return new Transform(_position, _angle); }
		}


		public void SetTransform(Vector2 position, float angle)
		{
			_position = position;
			_angle = angle;
		}


		public Fixture CreateFixture(FixtureDef def)
		{
			var fixture = new Fixture(this, def);
			Fixtures.Add(fixture);
			if (def.density > 0)
				ResetMassData();
			return fixture;
		}


		public void SetUserData(object data)
		{
			_userData = data;
		}


		public object GetUserData()
		{
			return _userData;
		}


		/// <summary>
		/// A static body keeps still whatever it is given.
		/// </summary>
		public void SetLinearVelocity(Vector2 v)
		{
			if (Type == BodyType.Static)
				return;
			LinearVelocity = v;
		}


		public Vector2 GetLinearVelocity()
		{
			return LinearVelocity;
		}


		public void SetLinearDamping(float linearDamping)
		{
			LinearDamping = linearDamping;
		}


		/// <summary>
		/// Only a dynamic body is pushed; the force lasts until the end of the next step.
		/// </summary>
		public void ApplyForce(Vector2 force, Vector2 point)
		{
			if (Type != BodyType.Dynamic)
				return;
			Force += force;
		}


		/// <summary>
		/// Only a dynamic body is pushed: its velocity changes at once by impulse over mass.
		/// </summary>
		public void ApplyLinearImpulse(Vector2 impulse, Vector2 point)
		{
			if (Type != BodyType.Dynamic)
				return;
			LinearVelocity += InvMass * impulse;
		}


		public float GetMass()
		{
			return Mass;
		}


		public Vector2 GetWorldCenter()
		{
			return Transform.Apply(_localCenter);
		}


		/// <summary>
		/// Mass and centre from the fixtures' density and area. Static and kinematic bodies have no
		/// mass; a dynamic body whose fixtures weigh nothing gets mass 1 at its origin.
		/// </summary>
		public void ResetMassData()
		{
			Mass = 0;
			InvMass = 0;
			_localCenter = Vector2.Zero;
			if (Type != BodyType.Dynamic)
				return;

			Vector2 center = Vector2.Zero;
			foreach (Fixture fixture in Fixtures)
			{
				if (fixture.Density == 0)
					continue;
				float mass = fixture.Density * fixture.Shape.Area;
				Mass += mass;
				center += mass * fixture.Shape.Centroid;
			}

			if (Mass > 0)
			{
				InvMass = 1 / Mass;
				_localCenter = center * InvMass;
			}
			else
			{
				Mass = 1;
				InvMass = 1;
			}
		}
	}
}
