// Stands in for Box2D.XNA's Contact, ContactImpulse and IContactListener: a pair of overlapping
// fixtures, and the callbacks through which the world reports it.
using Microsoft.Xna.Framework;

namespace Box2D.XNA
{
	public interface IContactListener
	{
		void BeginContact(Contact contact);

		void EndContact(Contact contact);

		void PreSolve(Contact contact, ref Manifold oldManifold);

		void PostSolve(Contact contact, ref ContactImpulse impulse);
	}


	/// <summary>
	/// Passed to PostSolve for each contact that the step solved.
	/// </summary>
	public struct ContactImpulse
	{
	}


	public class Contact
	{
		private readonly Fixture _fixtureA;
		private readonly Fixture _fixtureB;
		internal Manifold Manifold;
		internal bool Touching;
		internal bool Enabled;
		// The world normal from A towards B while touching.
		internal Vector2 Normal;
		// Filled by the solver during a step.
		internal float VelocityBias;
		internal float NormalImpulse;
		internal float TangentImpulse;


		internal Contact(Fixture fixtureA, Fixture fixtureB)
		{
			_fixtureA = fixtureA;
			_fixtureB = fixtureB;
			Enabled = true;
		}


		internal bool IsSensor
		{
			get { return _fixtureA.IsSensor || _fixtureB.IsSensor; }
		}


		public Fixture GetFixtureA()
		{
			return _fixtureA;
		}


		public Fixture GetFixtureB()
		{
			return _fixtureB;
		}


		public void GetWorldManifold(out WorldManifold worldManifold)
		{
			worldManifold = new WorldManifold();
			if (Touching && !IsSensor)
				worldManifold._normal = Normal;
		}


		/// <summary>
		/// Called from PreSolve: a disabled contact is still reported but not solved this step.
		/// </summary>
		public void SetEnabled(bool flag)
		{
			Enabled = flag;
		}
	}
}
