/*
 * Maps each loadable content type to the reader that parses it. The constructor creates one
 * instance of every reader and registers, per type, a factory that hands back that same instance,
 * so repeated lookups share readers and any state they hold. Lookups match the requested type
 * exactly: a type missing from the table yields null, not a reader for a base class. A shared
 * default instance is exposed statically, and the non-generic GetReader is virtual, so subclasses
 * can change how readers are found.
 */
using System;
using System.Collections.Generic;
using Pulse.Audio;
using Pulse.BitmapFont;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Particles.Emotion;
using Pulse.Resource.Particles;
using Pulse.Resource.SceneJson;
using Pulse.Scene;
using Pulse.Text;
using Pulse.TtfFont;

namespace Pulse.Content
{
	public class ContentTypeReaderManager : IContentTypeReaderManager
	{
		/// <summary>
		/// Process-wide instance created when the type is initialised; code needing a different set
		/// of readers can construct its own manager.
		/// </summary>
		public static readonly ContentTypeReaderManager DefaultManager =
			new ContentTypeReaderManager();
		
		/// <summary>
		/// Keyed by the exact requested type; each value returns a reader created once in the
		/// constructor, so lookups never create new readers.
		/// </summary>
		private readonly Dictionary<Type, Func<IContentTypeReader>> _readerFuncs;

		private readonly TextureReader _textureReader;
		private readonly SpriteFrameSheetReader _spriteReader;
		private readonly MeshReader _meshReader;
		private readonly SkinnedMeshReader _skinnedMeshReader;
		private readonly TextureSheetReader _textureSheetReader;
		private readonly ByteArrayReader _byteArrayReader;
		private readonly AbstractGlyphMapReader _abstractGlyphMapReader;
		private readonly GlyphMapReader _glyphMapReader;
		private readonly SoundReader _soundReader;
		private readonly TtfResourceReader _ttfResourceReader;
		private readonly TtfGlyphMapSourceReader _ttfGlyphMapSourceReader;
		private readonly TtfGlyphMapReader _ttfGlyphMapReader;
		private readonly ImageReader _imageReader;
		private readonly PolylineSheetReader _polylineReader;
		private readonly SceneResourceReader _sceneResourceReader;
		private readonly NodeReader _nodeReader;
		private readonly ParticlesReader _particlesReader;

		public ContentTypeReaderManager()
		{
			_textureReader = new TextureReader();
			_spriteReader = new SpriteFrameSheetReader();
			_meshReader = new MeshReader();
			_skinnedMeshReader = new SkinnedMeshReader();
			_textureSheetReader = new TextureSheetReader();
			_byteArrayReader = new ByteArrayReader();
			_soundReader = new SoundReader();
			_abstractGlyphMapReader = new AbstractGlyphMapReader();
			_glyphMapReader = new GlyphMapReader();
			_ttfResourceReader = new TtfResourceReader();
			_ttfGlyphMapSourceReader = new TtfGlyphMapSourceReader();
			_ttfGlyphMapReader = new TtfGlyphMapReader();
			_imageReader = new ImageReader();
			_polylineReader = new PolylineSheetReader();
			_sceneResourceReader = new SceneResourceReader();
			_nodeReader = new NodeReader();
			_particlesReader = new ParticlesReader();

			// AbstractGlyphMap and BitmapGlyphMap have separate entries: the first goes to the
			// reader that tries bitmap then TrueType parsing, the second only to the bitmap
			// reader.
			_readerFuncs = new Dictionary<Type, Func<IContentTypeReader>>
			{
				{ typeof(Texture2D), () => _textureReader },
				{ typeof(SpriteFrameSheet), () => _spriteReader },
				{ typeof(Mesh), () => _meshReader },
				{ typeof(SkinnedMesh), () => _skinnedMeshReader },
				{ typeof(TextureSheet), () => _textureSheetReader },
				{ typeof(byte[]), () => _byteArrayReader },
				{ typeof(AbstractGlyphMap), () => _abstractGlyphMapReader },
				{ typeof(BitmapGlyphMap), () => _glyphMapReader },
				{ typeof(SoundResource), () => _soundReader },
				{ typeof(TtfResource), () => _ttfResourceReader },
				{ typeof(TtfGlyphMapSource), () => _ttfGlyphMapSourceReader },
				{ typeof(TtfGlyphMap), () => _ttfGlyphMapReader },
				{ typeof(Image), () => _imageReader },
				{ typeof(PolylineSheet), () => _polylineReader },
				{ typeof(Node), () => _nodeReader },
				{ typeof(SceneResource), () => _sceneResourceReader },
				{ typeof(EmotionParticles), () => _particlesReader }
			};
		}

		#region IContentTypeReaderManager

		/// <summary>
		/// Returns null when the type has no entry; TryGetValue leaves readerFunc null in that
		/// case, which the check below relies on.
		/// </summary>
		public virtual IContentTypeReader GetReader(Type t)
		{
			Func<IContentTypeReader> readerFunc;
			_readerFuncs.TryGetValue(t, out readerFunc);
			return readerFunc == null ? null : readerFunc();
		}

		/// <summary>
		/// An unregistered T returns null, because casting a null reference to the interface
		/// succeeds.
		/// </summary>
		public IContentTypeReader<T> GetReader<T>()
		{
			return (IContentTypeReader<T>)GetReader(typeof(T));
		}

		#endregion
	}
}
