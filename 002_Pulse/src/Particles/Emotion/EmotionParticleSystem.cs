using System;
using Pulse.Graphics.Batching;

namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Runs the layer tree of an effect: the root emits from the emitter position, its birth and
	/// death layers burst where its particles are born and die.
	/// </summary>
	public class EmotionParticleSystem
	{
		private readonly Random _random;
		private Vector2D _position;
		private Matrix2D _transform = Matrix2D.Identity;

		public EmotionParticleSystem(Random random)
		{
			_random = random;
		}

		public Layer RootLayer { get; set; }

		/// <summary>
		/// Starts the effect again from nothing.
		/// </summary>
		public void Begin()
		{
			if (RootLayer != null)
				RootLayer.Updater.Begin(RootLayer, _random, _position, _transform);
		}

		/// <summary>
		/// Drops every live particle.
		/// </summary>
		public void Clear()
		{
			LayerUpdater.Clear(RootLayer);
		}

		/// <summary>
		/// The emitter sits at position less the transformed origin; frameTime is in milliseconds.
		/// </summary>
		public void Update(Vector2D position, Vector2D origin, Matrix2D transform, float frameTime)
		{
			Matrix2D.Multiply(ref transform, ref origin, out origin);
			_position = position - origin;
			_transform = transform;
			if (RootLayer != null)
				RootLayer.Updater.Update(RootLayer, _random, _position, transform, frameTime * 0.001f, true);
		}

		public void Render(Vector2D reference, Matrix2D transform, Color color, Batcher batcher)
		{
			if (RootLayer != null)
				RootLayer.Renderer.Render(RootLayer, reference, transform, new ColorF(color), batcher.UseQuadBatcherColorF());
		}
	}
}
