namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Settings of one emitter. Times are in seconds except EmissionRate (milliseconds per particle,
	/// 0 spreads MaxParticlesCount over a lifetime); a Duration of -1 emits for ever; angles are in
	/// degrees; variances spread a value both ways. An edge is a line in emitter space that
	/// particles bounce off with their speed times the bounce factor (0 keeps no speed); edges with
	/// a bounce factor below 0 are off.
	/// </summary>
	public class Emitter
	{
		public float Duration = -1f;
		public int InitialParticleCount;
		public float EmissionRate;
		public Vector2D EmitterPosition;
		public Vector2D PositionVariance;
		public Vector2D DirectionOrigin;
		public float Angle;
		public float AngleVariance;
		public float LifeTime;
		public float LifeTimeVariance;
		public Vector2D Gravity;
		public float Viscosity;
		public Vector2D MagneticPoint;
		public float MagneticForce;
		public float LeftEdge;
		public float LeftEdgeBounce = -1f;
		public float RightEdge;
		public float RightEdgeBounce = -1f;
		public float TopEdge;
		public float TopEdgeBounce = -1f;
		public float BottomEdge;
		public float BottomEdgeBounce = -1f;
		public float Speed;
		public float SpeedVariance;
		public float TangentialAccel;
		public float TangentialAccelVariance;
		public float RadialAccel;
		public float RadialAccelVariance;
		public float StartRotate;
		public float StartRotateVariance;
		public float EndRotate;
		public float EndRotateVariance;
		public Vector2D StartSize;
		public Vector2D StartSizeVariance;
		public Vector2D EndSize;
		public Vector2D EndSizeVariance;
		public ColorF StartColor;
		public ColorF StartColorVariance;
		public ColorF EndColor;
		public ColorF EndColorVariance;
		public float StartFrame;
		public float StartFrameVariance;
		public float FrameSpeed;
		public float FrameSpeedVariance;
	}
}
