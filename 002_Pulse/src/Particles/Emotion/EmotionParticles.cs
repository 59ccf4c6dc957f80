using Pulse.Graphics;
using Pulse.Images;

namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Description of one particle effect: its emitter, sprite, optional colour mask, the flags of
	/// the properties it animates, its pool size, and the effects started where its particles are
	/// born and where they die. Holds a reference on the sprite and mask until disposed.
	/// </summary>
	public class EmotionParticles : Disposable
	{
		public readonly Emitter Emitter;
		public readonly SpriteFrameSheet Sprite;
		public readonly Image ColorMask;
		public readonly ParticlesFlags Flags;
		public readonly int MaxParticlesCount;
		public readonly EmotionParticles Birth;
		public readonly EmotionParticles Death;

		public EmotionParticles(Emitter emitter, SpriteFrameSheet sprite, Image colorMask, ParticlesFlags flags, int maxParticlesCount,
			EmotionParticles birth = null, EmotionParticles death = null)
		{
			Emitter = emitter;
			Sprite = sprite;
			ColorMask = colorMask;
			Flags = flags;
			MaxParticlesCount = maxParticlesCount;
			Birth = birth;
			Death = death;
			Sprite.AddReference();
			ColorMask.AddReference();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Sprite.Release();
				ColorMask.Release();
				if (Birth != null)
					Birth.Dispose();
				if (Death != null)
					Death.Dispose();
			}
		}
	}
}
