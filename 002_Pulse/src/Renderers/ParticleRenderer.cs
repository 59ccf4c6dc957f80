/*
 * Draws the particles of an IParticleSystem as textured quads taken from a SpriteFrameSheet, with
 * one rotated and tinted quad per particle, all written into a single batch.
 */
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Particles;

namespace Pulse.Renderers
{
    public class ParticleRenderer
    {
        public SpriteFrameSheet SpriteFrameSheet;
        public IParticleSystem ParticleSystem;

        public ParticleRenderer(IParticleSystem particleSystem)
        {
            ParticleSystem = particleSystem;
        }

        /// <summary>
        /// Each live particle is a square of its Size, turned by its Rotate (degrees), centred on
        /// reference + EmitPosition + Position, showing sheet frame Frame (wrapping round) and
        /// tinted by its colour times the given colour.
        /// </summary>
        public unsafe void Render(Vector2D reference, ColorF color, IQuadBatcher batcher)
        {
            var count = ParticleSystem.ParticleCount;
            // Draws nothing without a sheet, with an empty sheet or with no particles.
            if (SpriteFrameSheet == null || SpriteFrameSheet.FrameCount == 0 || count == 0)
                return;
            var particles = ParticleSystem.Particles;
            // One quad is prepared per particle, and the loop below writes four vertices for each
            // one through the returned pointer.
            batcher.PrepareBatch(SpriteFrameSheet.Texture, count);
            var vertex = (VertexPosition2DColorFTexture*)batcher.AllocBuffer(count);
            for (var i = 0; i < count; i++)
            {
                var particle = particles[i];
                // Frame is cut to an int and wrapped into range, negatives included: with 4
                // frames, frame 5 gives 1 and frame -1 gives -1 + 4 = 3.
                var frame = SpriteFrameSheet.FrameArray[((int)particle.Frame % SpriteFrameSheet.FrameCount + SpriteFrameSheet.FrameCount) % SpriteFrameSheet.FrameCount];
                ColorF tint;
                ColorF.Multiply(ref particle.Color, ref color, out tint);
                var transform = Matrix2D.CreateRotation(MathHelper.ToRadians(particle.Rotate));
                var center = reference + particle.EmitPosition + particle.Position;
                // Half the size, so the square's corners lie at plus or minus half from the
                // centre.
                var half = particle.Size * 0.5f;
                for (var corner = 0; corner < 4; corner++, vertex++)
                {
                    // Corners run top-left, bottom-left, bottom-right, top-right.
                    var right = corner >= 2;
                    var bottom = corner == 1 || corner == 2;
                    var offset = new Vector2D(right ? half : -half, bottom ? half : -half);
                    // The corner is turned about the centre before it is placed, so the square
                    // rotates around its own middle.
                    Matrix2D.Multiply(ref transform, ref offset, out offset);
                    vertex->Position = center + offset;
                    vertex->Color = tint;
                    vertex->TextureCoordinates = new Vector2D(right ? frame.U2 : frame.U1, bottom ? frame.V2 : frame.V1);
                }
            }
        }
    }
}
