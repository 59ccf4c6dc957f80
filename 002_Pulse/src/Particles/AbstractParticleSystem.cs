using System;

namespace Pulse.Particles
{
	/// <summary>
	/// Emitter settings and the pool of particles a particle system steps. Variances spread a value
	/// both ways around its base; a Duration of -1 emits for ever. Emitter fields are plain fields
	/// so the system can pass them by reference.
	/// </summary>
	public abstract class AbstractParticleSystem : IParticleSystem
	{
		public float Duration;
		public float EmissionRate;
		public Vector2D EmitterPosition;
		public Vector2D PositionVariance;
		public float Angle;
		public float AngleVariance;
		public float LifeTime;
		public float LifeTimeVariance;
		public Vector2D Gravity;
		public float Speed;
		public float SpeedVariance;
		public float RadialAccel;
		public float RadialAccelVariance;
		public float TangentialAccel;
		public float TangentialAccelVariance;
		public float StartSize;
		public float StartSizeVariance;
		public float EndSize;
		public float EndSizeVariance;
		public ColorF StartColor;
		public ColorF StartColorVariance;
		public ColorF EndColor;
		public ColorF EndColorVariance;
		public float StartRotate;
		public float StartRotateVariance;
		public float EndRotate;
		public float EndRotateVariance;
		public float StartFrame;
		public float StartFrameVariance;
		public float FrameSpeed;
		public float FrameSpeedVariance;

		/// <summary>
		/// Where the emitter is in the world, and how its directions are turned.
		/// </summary>
		public Vector2D WorldEmitterPosition;
		public Matrix2D WorldEmitterTransform;

		protected AbstractParticleSystem(int particlesCount)
		{
			Duration = -1f;
			WorldEmitterTransform = Matrix2D.Identity;
			Particles = new Particle[particlesCount];
		}

		/// <summary>
		/// Live particles are Particles[0 .. ParticlesCount - 1].
		/// </summary>
		public Particle[] Particles { get; private set; }

		public int ParticlesCount { get; protected set; }

		public int ParticleCount
		{
			get { return ParticlesCount; }
		}

		/// <summary>
		/// Size of the pool; changing it drops the live particles.
		/// </summary>
		public int MaxParticlesCount
		{
			get { return Particles.Length; }
			set
			{
				if (value == Particles.Length)
					return;
				Particles = new Particle[value];
				ParticlesCount = 0;
			}
		}

		/// <summary>
		/// Starts emitting from nothing.
		/// </summary>
		public abstract void Begin();

		/// <summary>
		/// Moves the particles on by the frame time in milliseconds.
		/// </summary>
		public abstract void Step(float frameTime);
	}
}
