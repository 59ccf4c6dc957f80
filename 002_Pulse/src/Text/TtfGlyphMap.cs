using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Pulse.Graphics;
using Pulse.TtfFont;

namespace Pulse.Text
{
	/// <summary>
	/// Glyph map of a TrueType font: glyphs are rendered when first asked for and packed into an
	/// alpha texture of AtlasSize square. A new Size or Bold starts the atlas again; a glyph that
	/// no longer fits is left out (GetGlyph gives null).
	/// </summary>
	public class TtfGlyphMap : AbstractGlyphMap
	{
		public const int AtlasSize = 512;

		private readonly ITtfFont _font;
		private readonly IGraphicsDevice _device;
		private readonly bool _premultAlpha;
		private readonly Dictionary<char, Glyph> _glyphs = new Dictionary<char, Glyph>();
		private readonly Dictionary<char, int> _glyphIndices = new Dictionary<char, int>();
		private Texture2D _texture;
		private KdTree _atlas;

		public TtfGlyphMap(ITtfFont font, IGraphicsDevice device, bool premultAlpha)
		{
			_font = font;
			_device = device;
			_premultAlpha = premultAlpha;
		}

		public int Size
		{
			get { return _font.Size; }
			set
			{
				if (_font.Size == value)
					return;
				_font.Size = value;
				Reset();
			}
		}

		public bool Bold
		{
			get { return _font.Bold; }
			set
			{
				if (_font.Bold == value)
					return;
				_font.Bold = value;
				Reset();
			}
		}

		public override Texture2D Texture
		{
			get
			{
				if (_texture == null)
				{
					_texture = _device.CreateTexture<Texture2D>(SurfaceFormat.Alpha, AtlasSize, AtlasSize, _premultAlpha, IntPtr.Zero);
					_atlas = new KdTree(new Rectangle(0, 0, AtlasSize, AtlasSize));
				}
				return _texture;
			}
		}

		public override int LineHeight
		{
			get { return _font.LineHeight; }
		}

		public override int BaseLine
		{
			get { return _font.BaseOffset; }
		}

		public override Glyph GetGlyph(char character)
		{
			Glyph glyph;
			if (_glyphs.TryGetValue(character, out glyph))
				return glyph;

			var texture = Texture;
			var rendered = _font.RenderGlyph(character);
			var description = rendered.Description;
			_glyphIndices[character] = description.CharIndex;
			var area = new Rectangle();
			if (description.GlyphSizeWidth > 0 && description.GlyphSizeHeight > 0)
			{
				var node = _atlas.Insert(new Size(description.GlyphSizeWidth, description.GlyphSizeHeight));
				if (node == null)
					return null;
				area = new Rectangle(node.Frame.X, node.Frame.Y, description.GlyphSizeWidth, description.GlyphSizeHeight);
				Upload(rendered, area);
			}
			glyph = new Glyph(texture, character, area, new Point(description.GlyphOffsetX, description.GlyphOffsetY),
				new Size(description.GlyphDimensionWidth, LineHeight));
			_glyphs.Add(character, glyph);
			return glyph;
		}

		/// <summary>
		/// Copies the glyph's rows next to each other before uploading them into its area.
		/// </summary>
		private void Upload(RenderedGlyph rendered, Rectangle area)
		{
			var pixels = new byte[area.Width * area.Height];
			for (var row = 0; row < area.Height; row++)
				Marshal.Copy(IntPtr.Add(rendered.Buffer, row * rendered.Pitch), pixels, row * area.Width, area.Width);
			var handle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
			try
			{
				_texture.SetSubData(handle.AddrOfPinnedObject(), area.X, area.Y, area.Width, area.Height);
			}
			finally
			{
				handle.Free();
			}
		}

		/// <summary>
		/// The font takes glyph indices, which rendering a glyph gives, so both are rendered first.
		/// </summary>
		public override int GetKerning(char first, char second)
		{
			GetGlyph(first);
			GetGlyph(second);
			return _font.GetKerningValue(_glyphIndices[first], _glyphIndices[second]);
		}

		private void Reset()
		{
			_glyphs.Clear();
			if (_texture != null)
				_atlas = new KdTree(new Rectangle(0, 0, AtlasSize, AtlasSize));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_texture != null)
					_texture.Dispose();
				_font.Dispose();
			}
		}
	}
}
