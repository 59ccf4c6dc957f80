namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Live state of one effect: its particle pool, the updater and renderer that work on it, and
	/// the layers of its birth and death effects. Level is 1 for the root and grows downwards.
	/// </summary>
	public class Layer
	{
		public readonly EmotionParticles Particles;
		public readonly Emitter Emitter;
		public readonly int Level;
		public readonly LayerUpdater Updater;
		public readonly LayerRenderer Renderer;
		public Layer BirthLayer;
		public Layer DeathLayer;

		public EmotionParticle[] Pool;
		public int Count;
		public EmitterContext Context;

		public Layer(EmotionParticles particles, int level, LayerUpdater updater, LayerRenderer renderer)
		{
			Particles = particles;
			Emitter = particles.Emitter;
			Level = level;
			Updater = updater;
			Renderer = renderer;
			Pool = new EmotionParticle[particles.MaxParticlesCount];
		}

		public bool Has(ParticlesFlags flag)
		{
			return (Particles.Flags & flag) != 0;
		}
	}

	/// <summary>
	/// Every property a particle of any effect can have; an effect's flags say which ones change.
	/// </summary>
	public struct EmotionParticle
	{
		public Vector2D EmitPosition;
		public Vector2D Position;
		public float LifeTime;
		public Vector2D Direction;
		public float RadialAccel;
		public float TangentialAccel;
		public ColorF Color;
		public ColorF DeltaColor;
		public Vector2D Size;
		public Vector2D DeltaSize;
		public float Rotate;
		public float DeltaRotate;
		public float Frame;
		public float FrameSpeed;
	}

	/// <summary>
	/// Builds the layer tree of an effect and its birth and death effects.
	/// </summary>
	public static class ParticleLayerBuilder
	{
		public static Layer ConstructLayers(EmotionParticles particles, int level)
		{
			if (particles == null)
				return null;
			return new Layer(particles, level, new LayerUpdater(), new LayerRenderer())
			{
				BirthLayer = ConstructLayers(particles.Birth, level + 1),
				DeathLayer = ConstructLayers(particles.Death, level + 1)
			};
		}
	}
}
