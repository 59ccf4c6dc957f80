using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Particles.Emotion
{
	/// <summary>
	/// Draws a layer's particles and then its birth and death layers: each particle is a sprite
	/// frame of its Size, turned by its Rotate (degrees) and the given transform, centred on
	/// reference + EmitPosition + Position and tinted by its colour times the given colour.
	/// </summary>
	public class LayerRenderer
	{
		public virtual unsafe void Render(Layer layer, Vector2D reference, Matrix2D transform, ColorF color, IQuadBatcher batcher)
		{
			var sprite = layer.Particles.Sprite;
			if (sprite != null && sprite.FrameCount > 0 && layer.Count > 0)
			{
				batcher.PrepareBatch(sprite.Texture, layer.Count);
				var vertex = (VertexPosition2DColorFTexture*)batcher.AllocBuffer(layer.Count);
				for (var i = 0; i < layer.Count; i++)
				{
					var particle = layer.Pool[i];
					var frame = sprite.FrameArray[((int)particle.Frame % sprite.FrameCount + sprite.FrameCount) % sprite.FrameCount];
					ColorF tint;
					ColorF.Multiply(ref particle.Color, ref color, out tint);
					var rotation = Matrix2D.CreateRotation(MathHelper.ToRadians(particle.Rotate));
					Matrix2D.Multiply(ref transform, ref rotation, out rotation);
					var center = reference + particle.EmitPosition + particle.Position;
					for (var corner = 0; corner < 4; corner++, vertex++)
					{
						// Corners run top-left, bottom-left, bottom-right, top-right.
						var right = corner >= 2;
						var bottom = corner == 1 || corner == 2;
						var offset = new Vector2D((right ? 0.5f : -0.5f) * particle.Size.X, (bottom ? 0.5f : -0.5f) * particle.Size.Y);
						Matrix2D.Multiply(ref rotation, ref offset, out offset);
						vertex->Position = center + offset;
						vertex->Color = tint;
						vertex->TextureCoordinates = new Vector2D(right ? frame.U2 : frame.U1, bottom ? frame.V2 : frame.V1);
					}
				}
			}
			if (layer.BirthLayer != null)
				layer.BirthLayer.Renderer.Render(layer.BirthLayer, reference, transform, color, batcher);
			if (layer.DeathLayer != null)
				layer.DeathLayer.Renderer.Render(layer.DeathLayer, reference, transform, color, batcher);
		}
	}
}
