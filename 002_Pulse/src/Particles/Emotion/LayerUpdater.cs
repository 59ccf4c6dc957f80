/*
 * Drives a tree of particle layers. Begin empties the tree and emits the root's first burst, and
 * Update then runs once per frame. Update ages and moves each particle through Step, removes the
 * dead ones and bursts the death layer where each one died, emits new particles at the emitter's
 * rate, and then recurses into the child layers. Emit fills the next free pool slot through Init
 * and bursts the birth layer at that spot. Everything is kept in each layer's Pool, Count and
 * Context, so particles past Count are stale slots.
 */
using System;
using Pulse.Graphics;

namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Emits and moves the particles of a layer. Positions are kept in the space the system is
	/// updated in; a particle is drawn at EmitPosition + Position. Only the properties named in the
	/// effect's flags change over a particle's life.
	/// </summary>
	public class LayerUpdater
	{
		/// <summary>
		/// Empties the layer and its children and lets the root start emitting from nothing, with its
		/// initial particles at once.
		/// </summary>
		public virtual void Begin(Layer layer, Random random, Vector2D position, Matrix2D transform)
		{
			// Clearing first makes the burst fill an empty pool, and it also resets the elapsed
			// time that Duration is measured against.
			Clear(layer);
			layer.Context.Position = position;
			Burst(layer, random, position, transform, layer.Emitter.InitialParticleCount);
		}

		public static void Clear(Layer layer)
		{
			if (layer == null)
				return;
			layer.Count = 0;
			// A fresh context zeroes ElapsedTime and EmitCount, so emission timing starts over.
			layer.Context = new EmitterContext();
			Clear(layer.BirthLayer);
			Clear(layer.DeathLayer);
		}

		/// <summary>
		/// Moves the layer's particles on by seconds; the root layer also emits at its rate while its
		/// Duration lasts. Child layers only get the bursts of their parents' births and deaths.
		/// </summary>
		public virtual void Update(Layer layer, Random random, Vector2D position, Matrix2D transform, float seconds, bool emits)
		{
			var emitter = layer.Emitter;
			layer.Context.ElapsedTime += seconds;
			layer.Context.Position = position;

			// Dead particles are removed by moving the last live one into their slot, so pool
			// order is not kept.
			for (var i = 0; i < layer.Count; i++)
			{
				if (!Step(layer, ref layer.Pool[i], seconds))
				{
					if (layer.DeathLayer != null)
					{
						// The copy is taken before the slot is overwritten. Step returns before
						// moving a dying particle, so the burst starts at its last drawn position.
						var particle = layer.Pool[i];
						Burst(layer.DeathLayer, random, particle.EmitPosition + particle.Position, transform, layer.DeathLayer.Emitter.InitialParticleCount);
					}
					layer.Pool[i] = layer.Pool[layer.Count - 1];
					layer.Count--;
					// The particle moved into slot i has not been stepped yet, so i is visited
					// again.
					i--;
				}
			}

			// A negative Duration means the layer emits forever. An empty pool is skipped because
			// the rate below divides by its length.
			if (emits && (emitter.Duration < 0f || layer.Context.ElapsedTime < emitter.Duration) && layer.Pool.Length > 0)
			{
				// Both branches give seconds per particle. A nonzero EmissionRate is taken as
				// milliseconds per particle, so 50 gives one particle every 0.05 s. Otherwise the
				// mean lifetime is spread over the pool: LifeTime 2, LifeTimeVariance 1 and a pool
				// of 50 give 2.5 / 50 = 0.05 s, which keeps the pool about full.
				var rate = emitter.EmissionRate != 0f
					? emitter.EmissionRate * 0.001f
					: (emitter.LifeTime + emitter.LifeTimeVariance * 0.5f) / layer.Pool.Length;
				layer.Context.EmitCount += seconds;
				layer.Context.EmitParticleCount = 0;
				// EmitCount gathers time and pays one interval per emitted particle. With rate
				// 0.05 and 0.12 s gathered, two particles are emitted and 0.02 s is left over.
				while (rate > 0f && layer.Context.EmitCount >= rate && layer.Count < layer.Pool.Length)
				{
					layer.Context.EmitCount -= rate;
					Emit(layer, random, position, transform);
					layer.Context.EmitParticleCount++;
				}
				// When the pool is full, time beyond one interval is dropped, so freed slots are
				// not refilled in one sudden flood. For example, 0.13 s becomes 0.03 s.
				if (rate > 0f && layer.Context.EmitCount >= rate)
					layer.Context.EmitCount %= rate;
			}

			// Child layers never emit on their own; they only get particles from the bursts of
			// their parents.
			if (layer.BirthLayer != null)
				Update(layer.BirthLayer, random, position, transform, seconds, false);
			if (layer.DeathLayer != null)
				Update(layer.DeathLayer, random, position, transform, seconds, false);
		}

		private void Burst(Layer layer, Random random, Vector2D position, Matrix2D transform, int count)
		{
			// Bursts stop at the pool's capacity, and the particles that do not fit are dropped.
			for (var i = 0; i < count && layer.Count < layer.Pool.Length; i++)
				Emit(layer, random, position, transform);
		}

		private void Emit(Layer layer, Random random, Vector2D position, Matrix2D transform)
		{
			// Init writes into the slot at Count before Count is raised. The birth burst then uses
			// the copy, at the new particle's EmitPosition.
			Init(layer, random, ref layer.Pool[layer.Count], position, transform);
			var born = layer.Pool[layer.Count];
			layer.Count++;
			if (layer.BirthLayer != null)
				Burst(layer.BirthLayer, random, born.EmitPosition, transform, layer.BirthLayer.Emitter.InitialParticleCount);
		}

		private static float Spread(Random random)
		{
			// Gives a value in (-1, 1], so each variance adds up to its size either way.
			return 1f - (float)random.NextDouble() * 2f;
		}

		protected virtual void Init(Layer layer, Random random, ref EmotionParticle particle, Vector2D position, Matrix2D transform)
		{
			var e = layer.Emitter;
			// The spawn offset is local and lies within ±PositionVariance. It is added to
			// EmitterPosition, turned by the transform and then added to the world position.
			// Position starts at zero relative to EmitPosition.
			var spawn = new Vector2D(e.PositionVariance.X * Spread(random), e.PositionVariance.Y * Spread(random));
			var offset = e.EmitterPosition + spawn;
			Matrix2D.Multiply(ref transform, ref offset, out offset);
			particle.EmitPosition = position + offset;
			particle.Position = Vector2D.Zero;

			var angle = MathHelper.ToRadians(e.Angle + e.AngleVariance * Spread(random));
			var direction = new Vector2D(MathHelper.Cos(angle), MathHelper.Sin(angle));
			// A direction origin sends particles away from that point instead of along the angle.
			var away = spawn - e.DirectionOrigin;
			// With no direction origin, or a spawn point lying exactly on it, the angle is used
			// instead.
			if (e.DirectionOrigin != Vector2D.Zero && away != Vector2D.Zero)
				Vector2D.Normalize(ref away, out direction);
			Matrix2D.Multiply(ref transform, ref direction, out direction);
			particle.Direction = direction * (e.Speed + e.SpeedVariance * Spread(random));

			particle.RadialAccel = e.RadialAccel + e.RadialAccelVariance * Spread(random);
			particle.TangentialAccel = e.TangentialAccel + e.TangentialAccelVariance * Spread(random);
			// The lifetime variance only lengthens a life, since NextDouble lies in [0, 1).
			particle.LifeTime = e.LifeTime + e.LifeTimeVariance * (float)random.NextDouble();
			// A life of 1 s stands in for a lifetime of zero or less, so the per-second deltas
			// below do not divide by zero.
			float life = particle.LifeTime > 0f ? particle.LifeTime : 1f;

			var start = new ColorF(e.StartColor.R + e.StartColorVariance.R * Spread(random), e.StartColor.G + e.StartColorVariance.G * Spread(random),
				e.StartColor.B + e.StartColorVariance.B * Spread(random), e.StartColor.A + e.StartColorVariance.A * Spread(random));
			// The mask tints only the start colour, so the colour still fades to the end colour.
			if (layer.Has(ParticlesFlags.ColorMask))
				start = MaskColor(layer.Particles.ColorMask, e.PositionVariance, spawn, start);
			var end = new ColorF(e.EndColor.R + e.EndColorVariance.R * Spread(random), e.EndColor.G + e.EndColorVariance.G * Spread(random),
				e.EndColor.B + e.EndColorVariance.B * Spread(random), e.EndColor.A + e.EndColorVariance.A * Spread(random));
			particle.Color = start;
			ColorF.Sub(ref end, ref start, out particle.DeltaColor);
			// DeltaColor is per second, so the colour reaches its end value as the life ends. For
			// example, an alpha going from 1 to 0 over 2 s gives -0.5 per second.
			ColorF.Divide(ref particle.DeltaColor, life, out particle.DeltaColor);

			var startSize = new Vector2D(e.StartSize.X + e.StartSizeVariance.X * Spread(random), e.StartSize.Y + e.StartSizeVariance.Y * Spread(random));
			var endSize = new Vector2D(e.EndSize.X + e.EndSizeVariance.X * Spread(random), e.EndSize.Y + e.EndSizeVariance.Y * Spread(random));
			particle.Size = startSize;
			particle.DeltaSize = (endSize - startSize) / life;

			var startRotate = e.StartRotate + e.StartRotateVariance * Spread(random);
			var endRotate = e.EndRotate + e.EndRotateVariance * Spread(random);
			particle.Rotate = startRotate;
			particle.DeltaRotate = (endRotate - startRotate) / life;

			particle.Frame = e.StartFrame + e.StartFrameVariance * Spread(random);
			particle.FrameSpeed = e.FrameSpeed + e.FrameSpeedVariance * Spread(random);
		}

		/// <summary>
		/// Tints the colour by the mask pixel under the spawn point, the mask covering the area of the
		/// position variance; only Rgba8888 masks are read.
		/// </summary>
		private static unsafe ColorF MaskColor(Images.Image mask, Vector2D variance, Vector2D spawn, ColorF color)
		{
			if (mask == null || mask.GetFormat() != SurfaceFormat.Rgba8888)
				return color;
			int width = mask.GetWidth(), height = mask.GetHeight();
			// Maps the spawn from [-variance, variance] to [0, 1]. With a variance of 10 and a
			// spawn of -5, fx is 0.25, which is column 16 of a mask 64 pixels wide. A zero
			// variance takes the centre.
			float fx = variance.X != 0f ? (spawn.X + variance.X) / (2f * variance.X) : 0.5f;
			float fy = variance.Y != 0f ? (spawn.Y + variance.Y) / (2f * variance.Y) : 0.5f;
			// The clamp keeps fx = 1, which would be column width, on the last column.
			int x = MathHelper.Clamp((int)(fx * width), 0, width - 1);
			int y = MathHelper.Clamp((int)(fy * height), 0, height - 1);
			// Rows are read as tightly packed, at 4 bytes per pixel, in the channel order taken at
			// the next line.
			var pixel = (byte*)mask.GetData() + (y * width + x) * 4;
			var tint = new ColorF(pixel[0] / 255f, pixel[1] / 255f, pixel[2] / 255f, pixel[3] / 255f);
			ColorF.Multiply(ref color, ref tint, out color);
			return color;
		}

		/// <summary>
		/// False once the particle's life is over.
		/// </summary>
		protected virtual bool Step(Layer layer, ref EmotionParticle particle, float seconds)
		{
			particle.LifeTime -= seconds;
			// A particle whose LifeTime reaches exactly 0 still lives for one more step.
			if (particle.LifeTime < 0f)
				return false;
			var e = layer.Emitter;

			var accel = Vector2D.Zero;
			// Radial acceleration points away from the emission point, because Position is
			// relative to it. It is skipped at that point, where no direction can be found, and
			// tangential acceleration is the radial direction turned 90 degrees.
			if (layer.Has(ParticlesFlags.Acceleration) && (particle.Position.X != 0f || particle.Position.Y != 0f))
			{
				Vector2D radial;
				Vector2D.Normalize(ref particle.Position, out radial);
				var tangential = new Vector2D(-radial.Y, radial.X);
				accel = radial * particle.RadialAccel + tangential * particle.TangentialAccel;
			}
			if (layer.Has(ParticlesFlags.Gravity))
				accel += e.Gravity;
			if (layer.Has(ParticlesFlags.Magnetic) && e.MagneticForce != 0f)
			{
				// MagneticPoint is compared with Position, so it is in the same space as Position,
				// relative to EmitPosition.
				var toPoint = e.MagneticPoint - particle.Position;
				if (toPoint != Vector2D.Zero)
				{
					Vector2D.Normalize(ref toPoint, out toPoint);
					accel += toPoint * e.MagneticForce;
				}
			}
			// The velocity is updated before the position, so this frame's acceleration already
			// moves the particle.
			particle.Direction += accel * seconds;
			if (layer.Has(ParticlesFlags.Viscosity))
				particle.Direction *= Math.Max(0f, 1f - e.Viscosity * seconds);
			particle.Position += particle.Direction * seconds;

			if (layer.Has(ParticlesFlags.LeftEdge))
				Bounce(ref particle.Position.X, ref particle.Direction.X, e.LeftEdge, e.LeftEdgeBounce, true);
			if (layer.Has(ParticlesFlags.RightEdge))
				Bounce(ref particle.Position.X, ref particle.Direction.X, e.RightEdge, e.RightEdgeBounce, false);
			if (layer.Has(ParticlesFlags.TopEdge))
				Bounce(ref particle.Position.Y, ref particle.Direction.Y, e.TopEdge, e.TopEdgeBounce, true);
			if (layer.Has(ParticlesFlags.BottomEdge))
				Bounce(ref particle.Position.Y, ref particle.Direction.Y, e.BottomEdge, e.BottomEdgeBounce, false);

			if (layer.Has(ParticlesFlags.Color))
			{
				ColorF delta;
				ColorF.Multiply(ref particle.DeltaColor, seconds, out delta);
				ColorF.Add(ref particle.Color, ref delta, out particle.Color);
			}
			if (layer.Has(ParticlesFlags.Size))
				particle.Size += particle.DeltaSize * seconds;
			// RotateByDirection takes precedence over Rotate, and it faces the particle along its
			// velocity.
			if (layer.Has(ParticlesFlags.RotateByDirection))
				particle.Rotate = MathHelper.ToDegrees((float)Math.Atan2(particle.Direction.Y, particle.Direction.X));
			else if (layer.Has(ParticlesFlags.Rotate))
				particle.Rotate += particle.DeltaRotate * seconds;
			if (layer.Has(ParticlesFlags.Frame))
				particle.Frame += particle.FrameSpeed * seconds;
			return true;
		}

		/// <summary>
		/// A particle past the edge (below it for a lower edge, above it for an upper one) is put
		/// back on it and turned round with its speed times the bounce factor.
		/// </summary>
		private static void Bounce(ref float position, ref float direction, float edge, float bounce, bool lower)
		{
			// A negative bounce turns the edge off. For example, with LeftEdge -50, a particle at
			// -55 moving at -20 with a bounce of 0.5 ends up at -50, moving at 10.
			if (bounce < 0f || (lower ? position >= edge : position <= edge))
				return;
			position = edge;
			direction = -direction * bounce;
		}
	}
}
