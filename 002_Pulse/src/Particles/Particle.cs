using Pulse;

namespace Pulse.Particles
{
	/// <summary>
	/// General particle with every property. The X comments number the fields in declaration order.
	/// </summary>
	public struct Particle
	{
		public Vector2D EmitPosition; //X0
		public Vector2D Position; //X1

		public Vector2D Direction; //X2

		public float Rotate; //X3
		public float DeltaRotate; //X4

		public ColorF Color; //X5
		public ColorF DeltaColor; //X6

		public float RadialAccel; //X7
		public float TangentialAccel; //X8

		public float Size; //X9
		public float DeltaSize; //X10

		public float LifeTime; //X11

		public float Frame; //X12
		public float FrameSpeed; //X13
	}
}
