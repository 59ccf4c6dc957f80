// Stands in for Box2D.XNA's World: it holds the bodies, finds which fixtures overlap, reports
// their contacts to the listener, pushes touching solid bodies apart and moves every body by its
// velocity. Pairs follow Box2D's rules: fixtures of one body never touch, and at least one of the
// two bodies must be dynamic; a sensor is reported but never pushed.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public class World
	{
		// Box2D's own tuning: below this approach speed a contact does not bounce.
		private const float VelocityThreshold = 1.0f;
		private const float LinearSlop = 0.005f;
		private const float Baumgarte = 0.2f;
		private const float MaxLinearCorrection = 0.2f;
		private const float MaxTranslation = 2.0f;

		private readonly Vector2 _gravity;
		private readonly List<Body> _bodies = new List<Body>();
		private readonly Dictionary<(Fixture, Fixture), Contact> _contacts = new Dictionary<(Fixture, Fixture), Contact>();


		/// <summary>
		/// Bodies here never sleep, which is what doSleep false asks for.
		/// </summary>
		public World(Vector2 gravity, bool doSleep)
		{
			_gravity = gravity;
		}


		public IContactListener ContactListener { get; set; }


		public Body CreateBody(BodyDef def)
		{
			var body = new Body(this, def);
			_bodies.Add(body);
			return body;
		}


		/// <summary>
		/// Each contact the body was touching in ends, and EndContact reports it.
		/// </summary>
		public void DestroyBody(Body body)
		{
			foreach (Contact contact in new List<Contact>(_contacts.Values))
			{
				if (contact.GetFixtureA().GetBody() != body && contact.GetFixtureB().GetBody() != body)
					continue;
				_contacts.Remove((contact.GetFixtureA(), contact.GetFixtureB()));
				if (ContactListener != null)
					ContactListener.EndContact(contact);
			}
			_bodies.Remove(body);
			body.World = null;
		}


		/// <summary>
		/// Contacts are found from where the bodies stand at the start of the step; then forces
		/// and impulses change velocities and the bodies move by them.
		/// </summary>
		public void Step(float dt, int velocityIterations, int positionIterations)
		{
			Collide();
			if (dt > 0)
				Solve(dt, velocityIterations, positionIterations);
			foreach (Body body in _bodies)
				body.Force = Vector2.Zero;
		}


		private void Collide()
		{
			var fixtures = new List<Fixture>();
			foreach (Body body in _bodies)
				fixtures.AddRange(body.Fixtures);

			for (int i = 0; i < fixtures.Count; i++)
			{
				for (int j = i + 1; j < fixtures.Count; j++)
				{
					Fixture fixtureA = fixtures[i];
					Fixture fixtureB = fixtures[j];
					Body bodyA = fixtureA.GetBody();
					Body bodyB = fixtureB.GetBody();
					if (bodyA == bodyB || (bodyA.Type != BodyType.Dynamic && bodyB.Type != BodyType.Dynamic))
						continue;
					// A listener may have destroyed one of them earlier in this pass.
					if (bodyA.World != this || bodyB.World != this)
						continue;

					Vector2 normal;
					float penetration;
					bool touching = Collision.Overlap(fixtureA.Shape, bodyA.Transform, fixtureB.Shape, bodyB.Transform, out normal, out penetration);

					Contact contact;
					if (!_contacts.TryGetValue((fixtureA, fixtureB), out contact))
					{
						if (!touching)
							continue;
						contact = new Contact(fixtureA, fixtureB);
						_contacts.Add((fixtureA, fixtureB), contact);
					}
					Update(contact, touching, normal);
				}
			}
		}


		/// <summary>
		/// As Box2D's contact update: BeginContact when the pair starts touching, EndContact when it
		/// stops, and PreSolve for every touching pair without a sensor, which may disable it for
		/// this step.
		/// </summary>
		private void Update(Contact contact, bool touching, Vector2 normal)
		{
			Manifold oldManifold = contact.Manifold;
			bool wasTouching = contact.Touching;
			bool sensor = contact.IsSensor;

			contact.Enabled = true;
			contact.Touching = touching;
			contact.Normal = normal;
			contact.Manifold = new Manifold();
			if (!touching)
				_contacts.Remove((contact.GetFixtureA(), contact.GetFixtureB()));

			IContactListener listener = ContactListener;
			if (listener == null)
				return;
			if (!wasTouching && touching)
				listener.BeginContact(contact);
			if (wasTouching && !touching)
				listener.EndContact(contact);
			if (touching && !sensor)
				listener.PreSolve(contact, ref oldManifold);
		}


		private void Solve(float dt, int velocityIterations, int positionIterations)
		{
			Body[] bodies = _bodies.ToArray();
			foreach (Body body in bodies)
			{
				if (body.Type != BodyType.Dynamic)
					continue;
				body.LinearVelocity += dt * (_gravity + body.InvMass * body.Force);
				body.LinearVelocity *= 1.0f / (1.0f + dt * body.LinearDamping);
			}

			var solved = new List<Contact>();
			foreach (Contact contact in _contacts.Values)
			{
				if (!contact.Touching || !contact.Enabled || contact.IsSensor)
					continue;
				Fixture fixtureA = contact.GetFixtureA();
				Fixture fixtureB = contact.GetFixtureB();
				// The approach speed sets how fast the pair leaves again: restitution, the larger
				// of the two, times that speed.
				float approach = Vector2.Dot(fixtureB.GetBody().LinearVelocity - fixtureA.GetBody().LinearVelocity, contact.Normal);
				float restitution = Math.Max(fixtureA.Restitution, fixtureB.Restitution);
				contact.VelocityBias = approach < -VelocityThreshold ? -restitution * approach : 0;
				contact.NormalImpulse = 0;
				contact.TangentImpulse = 0;
				solved.Add(contact);
			}

			for (int i = 0; i < velocityIterations; i++)
			{
				foreach (Contact contact in solved)
					SolveVelocity(contact);
			}

			foreach (Body body in bodies)
			{
				if (body.Type == BodyType.Static)
					continue;
				Vector2 translation = dt * body.LinearVelocity;
				if (translation.LengthSquared() > MaxTranslation * MaxTranslation)
					body.LinearVelocity *= MaxTranslation / translation.Length();
				body.Position += dt * body.LinearVelocity;
			}

			for (int i = 0; i < positionIterations; i++)
			{
				foreach (Contact contact in solved)
					SolvePosition(contact);
			}

			if (ContactListener == null)
				return;
			foreach (Contact contact in solved)
			{
				var impulse = new ContactImpulse();
				ContactListener.PostSolve(contact, ref impulse);
			}
		}


		/// <summary>
		/// Sequential impulses at the bodies' centres: friction first, bounded by the normal
		/// impulse, then the normal impulse, which only pushes apart.
		/// </summary>
		private static void SolveVelocity(Contact contact)
		{
			Fixture fixtureA = contact.GetFixtureA();
			Fixture fixtureB = contact.GetFixtureB();
			Body bodyA = fixtureA.GetBody();
			Body bodyB = fixtureB.GetBody();
			float invMassSum = bodyA.InvMass + bodyB.InvMass;
			Vector2 normal = contact.Normal;
			var tangent = new Vector2(normal.Y, -normal.X);

			float friction = (float)Math.Sqrt(fixtureA.Friction * fixtureB.Friction);
			float maxFriction = friction * contact.NormalImpulse;
			float lambda = -Vector2.Dot(bodyB.LinearVelocity - bodyA.LinearVelocity, tangent) / invMassSum;
			float newImpulse = MathUtils.Clamp(contact.TangentImpulse + lambda, -maxFriction, maxFriction);
			lambda = newImpulse - contact.TangentImpulse;
			contact.TangentImpulse = newImpulse;
			bodyA.LinearVelocity -= bodyA.InvMass * lambda * tangent;
			bodyB.LinearVelocity += bodyB.InvMass * lambda * tangent;

			float normalSpeed = Vector2.Dot(bodyB.LinearVelocity - bodyA.LinearVelocity, normal);
			lambda = -(normalSpeed - contact.VelocityBias) / invMassSum;
			newImpulse = Math.Max(contact.NormalImpulse + lambda, 0);
			lambda = newImpulse - contact.NormalImpulse;
			contact.NormalImpulse = newImpulse;
			bodyA.LinearVelocity -= bodyA.InvMass * lambda * normal;
			bodyB.LinearVelocity += bodyB.InvMass * lambda * normal;
		}


		/// <summary>
		/// Moves overlapping bodies part of the way apart, leaving LinearSlop of overlap so the
		/// pair stays in contact while it rests.
		/// </summary>
		private static void SolvePosition(Contact contact)
		{
			Fixture fixtureA = contact.GetFixtureA();
			Fixture fixtureB = contact.GetFixtureB();
			Body bodyA = fixtureA.GetBody();
			Body bodyB = fixtureB.GetBody();

			Vector2 normal;
			float penetration;
			if (!Collision.Overlap(fixtureA.Shape, bodyA.Transform, fixtureB.Shape, bodyB.Transform, out normal, out penetration))
				return;

			float c = MathUtils.Clamp(Baumgarte * (LinearSlop - penetration), -MaxLinearCorrection, 0);
			float impulse = -c / (bodyA.InvMass + bodyB.InvMass);
			bodyA.Position -= bodyA.InvMass * impulse * normal;
			bodyB.Position += bodyB.InvMass * impulse * normal;
		}
	}
}
