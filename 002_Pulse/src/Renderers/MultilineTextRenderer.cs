/*
 * Lays out and draws text over several lines. A TextBlock, built with a wrapping formatter and a
 * tokenizer over the given glyph-map context, breaks the text into lines inside TextBounds, and a
 * TextRenderer draws what the block produces. Each property passes straight through to one of the
 * three objects: font, spacing and kerning settings go to the context, wrapping and vertical
 * layout to the block, and alignment, direction, stretching and size to the renderer. Draw asks
 * the block for fresh render parameters each time and hands them to the renderer.
 */
using Pulse.Text;
using Pulse.Graphics.Batching;

namespace Pulse.Renderers
{
    public class MultilineTextRenderer
    {
        private readonly TextRenderer _textRenderer;
        private readonly GlyphMapRenderContext _glyphMapContext;
        private readonly TextBlock _textBlock;

        public MultilineTextRenderer(GlyphMapRenderContext context)
        {
            _glyphMapContext = context;
            _textRenderer = new TextRenderer();

            // The text block keeps the same context object this class holds, so glyph-map settings
            // changed here also reach the layout.
            _textBlock = new TextBlock(new WrapTextFormater(), new StringTokenizer(), _glyphMapContext);
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use font kerning.
        /// </summary>
        public bool UseKerning
        {
            // Getters read the context's fields directly, while setters go through its properties.
            get { return _glyphMapContext._useKerning; }
            set { _glyphMapContext.UseKerning = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use advance.
        /// </summary>
        public bool UseAdvance
        {
            get { return _glyphMapContext._useAdvance; }
            set { _glyphMapContext.UseAdvance = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clip bounds horizontally.
        /// </summary>
        public bool HorizontalClip
        {
            // Horizontal clipping is set on the renderer, whereas vertical clipping below is set
            // on the text block.
            get { return _textRenderer.Clip; }
            set { _textRenderer.Clip = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to clip bounds vertically.
        /// </summary>
        public bool VerticalClip
        {
            get { return _textBlock._verticalClip; }
            set { _textBlock.VerticalClip = value; }
        }

        public Direction Direction
        {
            get { return _textRenderer.Direction; }
            set { _textRenderer.Direction = value; }
        }

        public StretchMode StretchMode
        {
            get { return _textRenderer.StretchMode; }
            set { _textRenderer.StretchMode = value; }
        }

        public StretchDirection StretchDirection
        {
            get { return _textRenderer.StretchDirection; }
            set { _textRenderer.StretchDirection = value; }
        }

        public VAlignment VerticalAlignment
        {
            get { return _textRenderer.VerticalAlignment; }
            set { _textRenderer.VerticalAlignment = value; }
        }

        public HAlignment HorizontalAlignment
        {
            get { return _textRenderer.HorizontalAlignment; }
            set { _textRenderer.HorizontalAlignment = value; }
        }

        public AbstractGlyphMap GlyphMap
        {
            get { return _glyphMapContext._glyphMap; }
            set { _glyphMapContext.GlyphMap = value; }
        }

        public int LetterSpacing
        {
            get { return _glyphMapContext._letterSpacing; }
            set { _glyphMapContext.LetterSpacing = value; }
        }

        /// <summary>
        /// Gets or sets the line spacing.
        /// </summary>
        public int LineSpacing
        {
            get { return _glyphMapContext._lineSpacing; }
            set { _glyphMapContext.LineSpacing = value; }
        }

        public bool VerticalJustify
        {
            get { return _textBlock._verticalJustify; }
            set { _textBlock.VerticalJustify = value; }
        }

        /// <summary>
        /// The getter reads the block's stored field; setting goes through the block's Text
        /// property.
        /// </summary>
        public string Text
        {
            get { return _textBlock._text; }
            set { _textBlock.Text = value; }
        }

        /// <summary>
        /// TextBounds is the area the block wraps the text into, whereas Size below goes to the
        /// renderer that draws it.
        /// </summary>
        public Size TextBounds
        {
            get { return _textBlock.Bounds; }
            set { _textBlock.Bounds = value; }
        }

        public Size Size
        {
            get { return _textRenderer.Size; }
            set { _textRenderer.Size = value; }
        }

        public void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            // The parameters come from the block each call, so changes to text or layout settings
            // show on the next draw.
            _textRenderer.Draw(_textBlock.GetRenderParameters(), position, origin, transform, color, batcher);
        }
    }
}
