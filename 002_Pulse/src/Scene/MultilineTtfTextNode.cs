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
    /// Encapulates a TrueType text renderer to display multiline text. 
    /// </summary>
    public class MultilineTtfTextNode : MultilineTextRendererNode
    {
        /// <summary>
        /// The default node property map.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        #region Fields

        /// <summary>
        /// Backing field for <see cref="Size"/> property. 
        /// </summary>
        private int _size;

        /// <summary>
        /// Backing field for <see cref="Bold"/> property. 
        /// </summary>
        private Boolean _bold;

        /// <summary>
        /// The TrueTypeGlyphMap.
        /// </summary>
        private TtfGlyphMap _glyphMap;

        /// <summary>
        /// The name of the TrueType font.
        /// </summary>
        public String FontName;

        /// <summary>
        /// When set, the alpha will be preprocessed in the font texture to allow rendering with PremultipliedAlpha blending. 
        /// </summary>
        public bool PremultAlpha;

        #endregion

        /// <summary>
        /// Initializes a new <see cref="MultilineTtfTextNode"/>. 
        /// </summary>
        public MultilineTtfTextNode(Game game, IContentManager manager)
            : base(game, manager)
        {
            // A constructed node defaults to premultiplied alpha and size 16. The property map
            // defaults are false and 0, so map defaults do not match these starting values.
            PremultAlpha = true;
            // This goes through the setter while _glyphMap is still null, so only the backing
            // field changes; OnInitialize later applies it to the loaded map.
            Size = 16;
        }

        /// <summary>
        /// See <see cref="Node.GetPropertyMap"/>
        /// </summary>
        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        /// <summary>
        /// Registers the node property map. 
        /// </summary>
        protected new static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<MultilineTtfTextNode, String>("FontName", (o, v) => o.FontName = v, o => o.FontName, null);
            // The getter reads the field directly, so it returns the stored size even before a
            // glyph map exists.
            map.Register<MultilineTtfTextNode, int>("FontSize", (o, v) => o.Size = v, o => o._size, 0);
            map.Register<MultilineTtfTextNode, bool>("PremultAlpha", (o, v) => o.PremultAlpha = v, o => o.PremultAlpha, false);
            map.Register<MultilineTtfTextNode, bool>("Bold", (o, v) => o.Bold = v, o => o._bold, false);
            return MultilineTextRendererNode.RegisterProperties(map);
        }

        /// <summary>
        /// Gets or sets the boldness of the font. 
        /// </summary>
        public bool Bold
        {
            get { return _bold; }
            set
            {
                // Bold is pushed to the glyph map only when it changes, and only once a map is
                // loaded; otherwise it is kept for OnInitialize.
                if (_bold != value)
                {
                    _bold = value;
                    if (_glyphMap != null)
                    {
                        _glyphMap.Bold = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the size of the font. 
        /// </summary>
        public int Size
        {
            get { return _size; }
            set
            {
                // The same rule as Bold: changes are stored, and are forwarded only when a glyph
                // map is loaded.
                if (_size != value)
                {
                    _size = value;
                    if (_glyphMap != null)
                    {
                        _glyphMap.Size = value;
                    }
                }
            }
        }

        /// <summary>
        /// See <see cref="Node.OnInitialize"/>
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // With a null or empty FontName nothing is loaded, and the render context keeps no
            // glyph map.
            if (!String.IsNullOrEmpty(FontName))
            {
                _glyphMap = ContentManager.Load<TtfGlyphMap>(FontName);
                if (_glyphMap != null)
                {
                    // Bold and size set before initialization are applied here, before the map is
                    // attached to the render context.
                    _glyphMap.Bold = _bold;
                    _glyphMap.Size = _size;
                    RenderContext.GlyphMap = _glyphMap;
                }
            }
        }

        /// <summary>
        /// See <see cref="Node.OnDeinitialize"/>
        /// </summary>
        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();
            // The context is detached before the map is disposed, so it never holds a disposed
            // map.
            RenderContext.GlyphMap = null;
            if (_glyphMap != null)
            {
                // _glyphMap is disposed but still referenced afterwards, so Bold and Size setters
                // called after this still write to the disposed map.
                _glyphMap.Dispose();
            }
        }
    }
}
