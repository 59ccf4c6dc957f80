/*
 * Simulates a fixed-size pool of particles. Begin resets the counters and derives a default
 * emission interval. Step takes milliseconds, ages and moves the live particles at the front of
 * Particles, and compacts dead ones out. While Duration allows, it also emits new ones.
 * InitParticle draws each new particle from the emitter's base values plus random variance, and
 * StepParticle integrates it in seconds and reports whether it is still alive.
 */
using System;

namespace Pulse.Particles
{
	public class ParticleSystem : AbstractParticleSystem
	{
		private readonly Random _random;
		private float _emitCount;
		private float _elapsedTime;
		private float _autoEmissionRate;

		public ParticleSystem(Random random, int particlesCount)
			: base(particlesCount)
		{
			_random = random;
		}

		public override void Begin()
		{
			_elapsedTime = 0;
			_emitCount = 0;
			ParticlesCount = 0;
			// The auto interval, in milliseconds, spreads the pool over an average lifetime, which
			// is LifeTime plus half the variance because InitParticle adds variance times [0,1).
			// For example, LifeTime 2, variance 1 and 100 slots give (2 + 0.5) / 100 * 1000 = 25
			// ms. The guard avoids dividing by an empty pool.
			if (Particles.Length > 0)
				_autoEmissionRate = ((LifeTime + LifeTimeVariance * 0.5f) / Particles.Length) * 1000;
		}

		public override void Step(float frameTime)
		{
			// frameTime is in milliseconds; everything below works in seconds.
			float delta = frameTime * 0.001f;
			_elapsedTime += delta;

			// Update all particles.
			for (var i = 0; i < ParticlesCount; i++)
			{
				if (!StepParticle(ref Particles[i], delta)) // particle is dead?
				{
					// The last live particle fills the dead slot and i is decremented, so the
					// moved particle is still stepped this frame; particle order is not kept.
					Particles[i] = Particles[ParticlesCount - 1];
					ParticlesCount--;
					i--;
				}
			}

			// Emit a new particles.
			if (Duration == -1f || _elapsedTime < Duration)
			{
				// _emitCount accumulates seconds, and emitRate is the interval between emissions
				// converted from milliseconds to seconds.
				_emitCount += delta;
				var emitRate = (EmissionRate != 0f ? EmissionRate : _autoEmissionRate) * 0.001f;
				// One particle is emitted per whole interval while free slots remain. For example,
				// an accumulated 0.016 s with a 0.005 s interval emits three particles and leaves
				// 0.001.
				while (_emitCount >= emitRate && ParticlesCount < Particles.Length)
				{
					_emitCount -= emitRate;
#pragma warning disable 618
					InitParticle(ref Particles[ParticlesCount]);
#pragma warning restore 618
					// The new particle is advanced by the leftover time, so particles emitted in
					// one frame are staggered. If that already ends its life, the count is not
					// raised and the slot is reused.
					if (StepParticle(ref Particles[ParticlesCount], _emitCount))
						ParticlesCount++;
				}

				// Reached when the pool filled up with time still owed; the modulo drops the whole
				// intervals, so the backlog does not burst out later.
				if (_emitCount >= emitRate)
					_emitCount %= emitRate;
			}
		}

		protected bool StepParticle(ref Particle particle, float timeInSeconds)
		{
			// First check if the particle should be alive.
			particle.LifeTime -= timeInSeconds;
			// LifeTime counts down in seconds, and a particle is alive while it is zero or more.
			if (particle.LifeTime >= 0.0f)
			{
				var tempVec = Vector2D.Zero;
				// Position is relative to EmitPosition, so the radial direction points away from
				// the emitter; a particle exactly at the origin gets no radial or tangential push.
				if (particle.Position.X != 0f || particle.Position.Y != 0f)
					Vector2D.Normalize(ref particle.Position, out tempVec);
				// (y, -x) is the radial direction turned by a right angle, which gives the
				// tangential axis.
				var tempVec2 = new Vector2D(tempVec.Y, -tempVec.X);

				// Compute acceleration and apply physics.
				Vector2D.Multiply(ref tempVec, particle.RadialAccel, out tempVec);
				Vector2D.Multiply(ref tempVec2, particle.TangentialAccel, out tempVec2);
				Vector2D newAccel;
				Vector2D.Add(ref tempVec2, ref tempVec, out newAccel);
				Vector2D.Add(ref Gravity, ref newAccel, out newAccel);
				// The summed acceleration is scaled by the time and added to the velocity, and
				// then the new velocity moves the position.
				Vector2D.Multiply(ref newAccel, timeInSeconds, out newAccel);
				Vector2D.Add(ref particle.Direction, ref newAccel, out particle.Direction);

				// Multiply Direction with deltaTime.
				Vector2D.Multiply(ref particle.Direction, timeInSeconds, out newAccel);
				Vector2D.Add(ref particle.Position, ref newAccel, out particle.Position);

				var temp4 = new ColorF();
				ColorF.Multiply(ref particle.DeltaColor, timeInSeconds, out temp4);
				ColorF.Add(ref particle.Color, ref temp4, out particle.Color);

				particle.Rotate += particle.DeltaRotate * timeInSeconds;
				particle.Size += particle.DeltaSize * timeInSeconds;
				particle.Frame += timeInSeconds * particle.FrameSpeed;

				return true; // Particle still alive
			}

			return false; // Particle is dead.
		}

		protected void InitParticle(ref Particle particle)
		{
			// 1 - [0,1) * 2 gives a factor in (-1, 1], so each variance spreads symmetrically
			// around its base value.
			var randomX = 1f - (float)_random.NextDouble() * 2;
			particle.EmitPosition.X = PositionVariance.X * randomX + EmitterPosition.X + WorldEmitterPosition.X;
			randomX = 1f - (float)_random.NextDouble() * 2;
			particle.EmitPosition.Y = PositionVariance.Y * randomX + EmitterPosition.Y + WorldEmitterPosition.Y;
			particle.Position = Vector2D.Zero;

			// Computer Particle direction.
			randomX = 1f - (float)_random.NextDouble() * 2;
			var angle = MathHelper.ToRadians(Angle + AngleVariance * randomX);
			particle.Direction.X = MathHelper.Cos(angle);
			particle.Direction.Y = MathHelper.Sin(angle);
			// The unit direction is taken through the world emitter transform before speed is
			// applied.
			Matrix2D.Multiply(ref WorldEmitterTransform, ref particle.Direction, out particle.Direction);

			randomX = 1f - (float)_random.NextDouble() * 2;
			Vector2D.Multiply(ref particle.Direction, Speed + SpeedVariance * randomX, out particle.Direction);

			// Computer others particle parameters.
			randomX = 1f - (float)_random.NextDouble() * 2;
			particle.RadialAccel = RadialAccel + RadialAccelVariance * randomX;
			randomX = 1f - (float)_random.NextDouble() * 2;
			particle.TangentialAccel = TangentialAccel + TangentialAccelVariance * randomX;
			// Unlike the other values, lifetime variance only lengthens the life, by between 0 and
			// the variance.
			particle.LifeTime = LifeTime + LifeTimeVariance * (float)_random.NextDouble();

			// Compute particle color.
			var temp = new ColorF(1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2);
			var color = new ColorF();
			ColorF.Multiply(ref StartColorVariance, ref temp, out color);
			ColorF.Add(ref color, ref StartColor, out color);

			temp = new ColorF(1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2, 1f - (float)_random.NextDouble() * 2);
			var endColor = new ColorF();
			ColorF.Multiply(ref EndColorVariance, ref temp, out endColor);
			ColorF.Add(ref endColor, ref EndColor, out endColor);
			ColorF.Sub(ref endColor, ref color, out endColor);
			// The per-second colour step makes the colour reach the drawn end colour as life runs
			// out. For example, alpha 1 to 0 over 2 s gives -0.5 per second.
			ColorF.Divide(ref endColor, particle.LifeTime, out particle.DeltaColor);
			particle.Color = color;

			// Compute particle size.
			randomX = 1f - (float)_random.NextDouble() * 2;
			var startSize = StartSize + StartSizeVariance * randomX;
			randomX = 1f - (float)_random.NextDouble() * 2;
			var endSize = EndSize + EndSizeVariance * randomX;
			particle.Size = startSize;
			// Size and rotation use the same scheme, with the change divided by the lifetime.
			particle.DeltaSize = (endSize - startSize) / particle.LifeTime;

			// Compute particle rotation.
			randomX = 1f - (float)_random.NextDouble() * 2;
			var startRotate = StartRotate + StartRotateVariance * randomX;
			randomX = 1f - (float)_random.NextDouble() * 2;
			var endRotate = EndRotate + EndRotateVariance * randomX;
			particle.Rotate = startRotate;
			particle.DeltaRotate = (endRotate - startRotate) / particle.LifeTime;

			randomX = 1f - (float)_random.NextDouble() * 2;
			particle.Frame = StartFrame + StartFrameVariance * randomX;
			randomX = 1f - (float)_random.NextDouble() * 2;
			particle.FrameSpeed = FrameSpeed + FrameSpeedVariance * randomX;
		}
	}
}
