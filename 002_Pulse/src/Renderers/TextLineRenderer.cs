/*
 * Draws one line of Text. Each Draw lays the text out again through the render context, then hands
 * the laid-out line to an owned TextRenderer, which scales, aligns, clips and emits the glyph
 * quads. Letter spacing, kerning and advance are settings of the context and so shape the layout
 * itself. Box, stretch, alignment and clip are settings of the renderer and apply only after
 * layout.
 */
using Pulse.Graphics.Batching;
using Pulse.Text;

namespace Pulse.Renderers
{
    /// <summary>
    /// One line of text drawn with the glyph map and spacing of a render context.
    /// </summary>
    public class TextLineRenderer
    {
        private readonly GlyphMapRenderContext _context;
        /// <summary>
        /// Created here and never exposed, so only the properties below configure it.
        /// </summary>
        private readonly TextRenderer _renderer = new TextRenderer();

        public string Text;

        public TextLineRenderer(GlyphMapRenderContext context)
        {
            _context = context;
        }

        public int Spacing
        {
            get { return _context.LetterSpacing; }
            set { _context.LetterSpacing = value; }
        }

        public bool UseKerning
        {
            get { return _context.UseKerning; }
            set { _context.UseKerning = value; }
        }

        public bool UseAdvance
        {
            get { return _context.UseAdvance; }
            set { _context.UseAdvance = value; }
        }

        public bool Clip
        {
            get { return _renderer.Clip; }
            set { _renderer.Clip = value; }
        }

        public StretchMode StretchMode
        {
            get { return _renderer.StretchMode; }
            set { _renderer.StretchMode = value; }
        }

        public StretchDirection StretchDirection
        {
            get { return _renderer.StretchDirection; }
            set { _renderer.StretchDirection = value; }
        }

        public HAlignment HorizontalAlignment
        {
            get { return _renderer.HorizontalAlignment; }
            set { _renderer.HorizontalAlignment = value; }
        }

        public VAlignment VerticalAlignment
        {
            get { return _renderer.VerticalAlignment; }
            set { _renderer.VerticalAlignment = value; }
        }

        public Size Size
        {
            get { return _renderer.Size; }
            set { _renderer.Size = value; }
        }

        /// <summary>
        /// The size of the laid-out text before any stretching.
        /// </summary>
        public Size TextBounds
        {
            // Lays the text out again on every read; nothing is cached, so the value follows the
            // current Text and context settings.
            get { return _context.GetRenderParameters(Text).Bounds; }
        }

        public void Draw(Vector2D position, Vector2D origin, Matrix2D transform, Color color, IQuadBatcher batcher)
        {
            // Layout runs on every call, so changes to Text or to spacing show on the next draw
            // without any invalidation step.
            _renderer.Draw(_context.GetRenderParameters(Text), position, origin, transform, color, batcher);
        }
    }
}
