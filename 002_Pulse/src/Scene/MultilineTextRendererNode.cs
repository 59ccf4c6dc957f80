/*
 * Wraps a multiline text renderer in a scene node. Its styling, alignment, clipping, bounds and
 * text are exposed as named, typed entries in a static property map, each with a setter, a getter
 * and a default. When the node draws, the renderer is sized to its text bounds and drawn with the
 * node's world transform and colour. The glyph render context that the renderer shares is owned
 * and disposed by this node.
 */
using System;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Renderers;
using Pulse.Text;

namespace Pulse.Scene
{
    /// <summary>
    /// Encapsulates a text renderer to display multiline text. 
    /// </summary>
    public class MultilineTextRendererNode : Node
    {
        /// <summary>
        /// The default node property map.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        /// <summary>
        /// The underlying text renderer. 
        /// </summary>
        public readonly MultilineTextRenderer TextRenderer;

        /// <summary>
        /// The text render context. 
        /// </summary>
        public readonly GlyphMapRenderContext RenderContext;

        /// <summary>
        /// Initializes a new <see cref="MultilineTextRendererNode"/>. 
        /// </summary>
        protected MultilineTextRendererNode(Game game, IContentManager manager)
            : base(game, manager) 
        {
            // The context is created first because the renderer's constructor takes it, so both
            // draw from the same glyph map that subclasses assign later.
            RenderContext = new GlyphMapRenderContext();
            TextRenderer = new MultilineTextRenderer(RenderContext);
        }

        /// <summary>
        /// See <see cref="Node.GetPropertyMap"/>
        /// </summary>
        public override PropertyMap GetPropertyMap()
        {
            // Returns the static map so that lookups by property name resolve to this type's
            // registrations.
            return PropertyMap;
        }

        /// <summary>
        /// Registers the renderer property map. 
        /// </summary>
        protected new static PropertyMap RegisterProperties(PropertyMap map)
        {
            // Each entry forwards straight to the renderer, so a value read back through the
            // getter reflects the renderer's current state, not a copy held by the node.
            map.Register<MultilineTextRendererNode, StretchMode>("StretchMode", (o, v) => o.TextRenderer.StretchMode = v, o => o.TextRenderer.StretchMode, StretchMode.None);
            map.Register<MultilineTextRendererNode, StretchDirection>("StretchDirection", (o, v) => o.TextRenderer.StretchDirection = v, o => o.TextRenderer.StretchDirection, StretchDirection.Both);
            map.Register<MultilineTextRendererNode, int>("LineSpacing", (o, v) => o.TextRenderer.LineSpacing = v, o => o.TextRenderer.LineSpacing, 0);
            // The map name "Spacing" sets the renderer's letter spacing; line spacing has its own
            // entry.
            map.Register<MultilineTextRendererNode, int>("Spacing", (o, v) => o.TextRenderer.LetterSpacing = v, o => o.TextRenderer.LetterSpacing, 0);
            map.Register<MultilineTextRendererNode, bool>("HorizontalClip", (o, v) => o.TextRenderer.HorizontalClip = v, o => o.TextRenderer.HorizontalClip, false);
            map.Register<MultilineTextRendererNode, bool>("VerticalClip", (o, v) => o.TextRenderer.VerticalClip = v, o => o.TextRenderer.VerticalClip, false);
            map.Register<MultilineTextRendererNode, bool>("UseKerning", (o, v) => o.TextRenderer.UseKerning = v, o => o.TextRenderer.UseKerning, false);
            map.Register<MultilineTextRendererNode, bool>("UseAdvance", (o, v) => o.TextRenderer.UseAdvance = v, o => o.TextRenderer.UseAdvance, false);
            map.Register<MultilineTextRendererNode, HAlignment>("HAlignment", (o, v) => o.TextRenderer.HorizontalAlignment = v, o => o.TextRenderer.HorizontalAlignment, HAlignment.None);
            map.Register<MultilineTextRendererNode, VAlignment>("VAlignment", (o, v) => o.TextRenderer.VerticalAlignment = v, o => o.TextRenderer.VerticalAlignment, VAlignment.None);
            map.Register<MultilineTextRendererNode, bool>("VerticalJustify", (o, v) => o.TextRenderer.VerticalJustify = v, o => o.TextRenderer.VerticalJustify, false);
            // Goes through the node's Text property, which forwards to the renderer.
            map.Register<MultilineTextRendererNode, String>("Text", (o, v) => o.Text = v, o => o.Text, null);
            map.Register<MultilineTextRendererNode, Size>("Size", (o, v) => o.TextRenderer.TextBounds = v, o => o.TextRenderer.TextBounds, default(Size));
            // These "2" entries give integer views of the enum properties, casting in both
            // directions. Setting "HAlignment2" to an int stores (HAlignment)value, and reading it
            // returns the enum cast back to int.
            map.Register<MultilineTextRendererNode, int>("HAlignment2", (o, v) => o.TextRenderer.HorizontalAlignment = (HAlignment)v, o => (int)o.TextRenderer.HorizontalAlignment, 0);
            map.Register<MultilineTextRendererNode, int>("VAlignment2", (o, v) => o.TextRenderer.VerticalAlignment = (VAlignment)v, o => (int)o.TextRenderer.VerticalAlignment, 0);
            map.Register<MultilineTextRendererNode, int>("StretchMode2", (o, v) => o.TextRenderer.StretchMode = (StretchMode)v, o => (int)o.TextRenderer.StretchMode, 0);
            map.Register<MultilineTextRendererNode, int>("StretchDirection2", (o, v) => o.TextRenderer.StretchDirection = (StretchDirection)v, o => (int)o.TextRenderer.StretchDirection, 0);
            // This type's entries are added before the base node's entries, in the same map
            // instance.
            return Node.RegisterProperties(map);
        }

        /// <summary>
        /// Property: Gets or sets the text.
        /// </summary>
        public String Text
        {
            get { return TextRenderer.Text; }
            set { TextRenderer.Text = value; }
        }

        /// <summary>
        /// See <see cref="Node.DrawSelf"/>
        /// </summary>
        protected override void DrawSelf(GameTime time, Batcher batcher)
        {
            // The layout size is copied from the text bounds ("Size" in the map) on every draw, so
            // a change to the bounds takes effect on the next frame.
            TextRenderer.Size = TextRenderer.TextBounds;
            // Drawing uses the world-space values from the transform model together with the quad
            // batcher obtained from the batcher.
            TextRenderer.Draw(TransformModel.worldPosition, TransformModel.origin, TransformModel.worldTransform, TransformModel.worldColor, batcher.UseQuadBatcher());
        }

        /// <summary>
        /// See <see cref="Node.Dispose"/>
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base node is disposed first. The render context is released only on an explicit
            // dispose, not from a finalizer path.
            base.Dispose(disposing);
            if (disposing)
            {
                RenderContext.Dispose();
            }
        }
    }
}
