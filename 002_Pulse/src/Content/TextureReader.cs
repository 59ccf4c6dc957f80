/*
 * Decodes image streams into textures and builds each texture on the game thread through
 * ContextMarshaller.Marshal. ReadType creates a new texture when no instance is given. Otherwise
 * it writes the decoded pixels into the given texture and returns that same object. The public
 * static overloads let other readers, such as the sprite sheet reader, build a texture from a
 * stream or from an already decoded image.
 */
using System;
using System.IO;
using Pulse.Images;
using Pulse.Graphics;
using Pulse.Media;
using Pulse.Platform;

namespace Pulse.Content
{
	public class TextureReader : IContentTypeReader<Texture2D>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TextureReader() {}

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		public Texture2D ReadType(TypeReaderContext context, object instance)
		{
			IPlatform platform = context.Support.Platform;
			MediaProviders mediaProviders = context.Support.MediaProviders;
			IImageProvider imageProvider = mediaProviders.GetProvider<IImageProvider>();
			Texture2D texture;
			// A null instance means a fresh texture. A non-null instance is refilled through
			// SetData and returned as the same object.
			if (instance == null)
			{
				texture = ReadTexture(context.Stream, imageProvider, platform);
			}
			else
			{
				texture = ReadTexture(context.Stream, imageProvider, platform.GameThreadEnvironment, instance as Texture2D);
			}
			return texture;
		}

		private static Texture2D ReadTexture (Stream stream, IImageProvider provider, IThreadEnvironment threadEnv, Texture2D instance)
		{
			if (provider != null)
			{
				using (Image image = provider.Decode(stream))
				{
					if (image != null)
					{
						IntPtr imageData = image.GetData();
						// The pixel pointer is taken before marshalling, and the image is disposed
						// when the using block ends, so SetData relies on Marshal having run the
						// delegate by then.
						ContextMarshaller.Marshal(
							threadEnv,
							delegate
							{
								instance.SetData(imageData);
							});
					}
				}
			}
			return instance;
		}

		public static Texture2D ReadTexture (Stream stream, IImageProvider provider, IPlatform platform)
		{
			Texture2D texture = null;
			if (provider != null)
			{
				using (Image image = provider.Decode(stream))
				{
					texture = ReadTexture(image, platform);
				}
			}
			return texture;
		}

		public static Texture2D ReadTexture (Image image, IPlatform platform)
		{
			Texture2D texture = null;
			if (image != null)
			{
				int width = image.GetWidth();
				int height = image.GetHeight();
				IntPtr imageData = image.GetData();
				SurfaceFormat format = image.GetFormat();
				bool premultAlpha = image.PremultipliedAlpha;
				IThreadEnvironment threadEnv = platform.GameThreadEnvironment;
				// The texture is assigned inside the delegate and read after Marshal returns. A
				// null image skips creation and yields null.
				ContextMarshaller.Marshal(
					threadEnv,
					delegate
					{
						IGraphicsDevice device = platform.GraphicsDevice;
						texture = device.CreateTexture<Texture2D>(format, width, height, premultAlpha, imageData);
					});
			}
			return texture;
		}
	}
}
