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
		private bool _beginning;

		public EmotionParticleSystem(Random random)
		{
			_random = random;
		}

		public Layer RootLayer { get; set; }

		/// <summary>
		/// Starts the effect again from nothing; its first burst comes with the next Update, where
		/// the emitter's position is known.
		/// </summary>
		public void Begin()
		{
			Clear();
			_beginning = true;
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
			if (RootLayer != null && _beginning)
			{
				_beginning = false;
				RootLayer.Updater.Begin(RootLayer, _random, _position, transform);
			}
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
