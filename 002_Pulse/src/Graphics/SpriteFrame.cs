/*
 * Describes one sprite image within a texture: its pixel source rectangle, a draw offset and its
 * own size. Texture coordinates are worked out once from the source rectangle and the texture's
 * inverse dimensions.
 */
namespace Pulse.Graphics
{
    public class SpriteFrame
    {
        public readonly Texture2D Texture;

        public readonly Point Offset;
        public readonly int Width;
        public readonly int Height;
        public readonly float InverseWidth;
        public readonly float InverseHeight;

        public readonly int SourceX;
        public readonly int SourceY;
        public readonly int SourceWidth;
        public readonly int SourceHeight;

        public readonly float U1;
        public readonly float V1;
        public readonly float U2;
        public readonly float V2;

        public SpriteFrame(Texture2D texture, Rectangle sourceRect, Point offset, Size dimension)
        {
            Texture = texture;
            Offset = offset;
            Width = dimension.Width;
            Height = dimension.Height;
            // A zero width or height gives an infinite inverse, because float division by zero
            // does not throw.
            InverseWidth = 1.0f / Width;
            InverseHeight = 1.0f / Height;
            SourceWidth = sourceRect.Width;
            SourceHeight = sourceRect.Height;
            SourceX = sourceRect.X;
            SourceY = sourceRect.Y;
            
            // For example, with a texture whose InverseWidth is 1/256, SourceX 64 and SourceWidth
            // 32 give U1 0.25 and U2 0.375.
            U1 = (SourceX) * texture.InverseWidth;
            V1 = (SourceY) * texture.InverseHeight;
            U2 = (SourceX + SourceWidth) * texture.InverseWidth;
            V2 = (SourceY + SourceHeight) * texture.InverseHeight;
        }

        public static SpriteFrame Create(Texture2D texture)
        {
            // A frame covering the whole texture, with zero offset and the texture's size as its
            // dimension.
            return new SpriteFrame(texture, new Rectangle(0, 0, texture.Width, texture.Height), Point.Zero, new Size(texture.Width, texture.Height));
        }

        public Rectangle SourceRectangle
        {
            get { return new Rectangle(SourceX, SourceY, SourceWidth, SourceHeight); }
        }
    }
}
