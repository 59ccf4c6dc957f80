using Pulse.Graphics;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    /// <summary>
    /// Draws a texture, or the part of SourceDimension at SourceOffset (the whole texture when
    /// SourceDimension is empty), stretched into Size as StretchMode and StretchDirection say.
    /// </summary>
    public class TextureRenderer
    {
        public Texture2D Texture;
        public Vector2D SourceOffset;
        public Size SourceDimension;
        public Size Size;
        public StretchMode StretchMode;
        public StretchDirection StretchDirection;

        /// <summary>
        /// SourceOffset and SourceDimension as one rectangle.
        /// </summary>
        public Rectangle SourceFrame
        {
            get { return new Rectangle((int)SourceOffset.X, (int)SourceOffset.Y, SourceDimension.Width, SourceDimension.Height); }
            set
            {
                SourceOffset = new Vector2D(value.X, value.Y);
                SourceDimension = value.Size;
            }
        }

        public void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            if (Texture == null)
                return;
            var source = SourceDimension.Width > 0 && SourceDimension.Height > 0
                ? new Rectangle((int)SourceOffset.X, (int)SourceOffset.Y, SourceDimension.Width, SourceDimension.Height)
                : new Rectangle(0, 0, Texture.Width, Texture.Height);
            var scale = StretchHelper.Scale(source.Width, source.Height, Size, StretchMode, StretchDirection);
            batcher.PrepareBatch(Texture, 1);
            TextureHelper.AddTexture(Texture, new RectangleF(position.X, position.Y, source.Width * scale.X, source.Height * scale.Y),
                source, origin, transform, color, batcher);
        }
    }
}
