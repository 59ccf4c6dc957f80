/*
 * Loads a sprite frame sheet from a content stream. ReadType parses a sprite resource through the
 * IResourceProvider and resolves the texture name against the directory of the resource being
 * read. BuildType then loads that texture through the content manager and turns each resource
 * frame into either a plain SpriteFrame or a NinePatchFrame. ReadTexture is a separate path: it
 * decodes a raw image into a single texture and wraps it with SpriteFrameSheet.Create. Any missing
 * provider, resource or texture gives null instead of a sheet.
 */
using System.IO;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Media;
using Pulse.Platform;
using Pulse.Resource.Sprite;

namespace Pulse.Content
{
	public class SpriteFrameSheetReader : IContentTypeReader<SpriteFrameSheet>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public SpriteFrameSheetReader() {}

		/// <summary>
		/// Десериализует объект
		/// </summary>
		public object ReadObject(TypeReaderContext context, object instance)
		{
			// Untyped entry point of IContentTypeReader; it forwards to ReadType, so both return
			// the same sheet or null.
			return ReadType(context, instance);
		}

		/// <summary>
		/// Десереализует объект
		/// </summary>
		public SpriteFrameSheet ReadType(TypeReaderContext context, object instance)
		{
			MediaProviders mediaProviders = context.Support.MediaProviders;
			IResourceProvider provider = mediaProviders.GetProvider<IResourceProvider>();
			// When the provider returns no resource, ReadType returns null without touching the
			// content manager.
			SpriteResource resource = provider.GetSpriteResource(context.Stream);
			if (resource != null)
			{
				IContentManager manager = context.Support.ContentManager;
				string path = manager.GetDirectoryName(context.ResourceInfo.Name);
				// Rewrites TextureName in place so that BuildType loads the texture relative to
				// the directory of this sheet's resource name.
				resource.TextureName = manager.CombinePath(path, resource.TextureName);
				return BuildType(resource, manager);
			}
			return null;
		}

		/// <summary>
		/// Создает набор фреймов из ресурса
		/// </summary>
		public static SpriteFrameSheet BuildType (SpriteResource resource, IContentManager manager)
		{
			if (resource != null)
			{
				SpriteFrameResource[] resourceFrames = resource.Frames;
				Texture2D texture = manager.Load<Texture2D>(resource.TextureName);
				if (texture != null)
				{
					SpriteFrame[] textureFrames = new SpriteFrame[resourceFrames.Length];
					for (int i = 0; i < resourceFrames.Length; i++)
					{
						SpriteFrameResource frameRes = resourceFrames[i];
						
						// A zero NinePatch marks a plain frame; any other value produces a
						// NinePatchFrame that also carries NinePatch.
						if (frameRes.NinePatch.IsZero)
						{
							textureFrames[i] = new SpriteFrame(
								texture,
								frameRes.SourceRectangle,
								frameRes.Offset,
								frameRes.Dimension);
						}
						else
						{
							textureFrames[i] = new NinePatchFrame(
								texture,
								frameRes.SourceRectangle,
								frameRes.Offset,
								frameRes.Dimension,
								frameRes.NinePatch);
						}
						
						
					}
					// The frames keep the resource order, so frame i of the sheet comes from
					// resource frame i.
					return new SpriteFrameSheet(texture, textureFrames);
				}
			}
			return null;
		}

		public static SpriteFrameSheet ReadTexture (Stream stream, IImageProvider provider, IPlatform platform)
		{
			SpriteFrameSheet set = null;
			if (provider != null)
			{
				using (Image image = provider.Decode(stream))
				{
					Texture2D texture = TextureReader.ReadTexture(image, platform);
					if (texture != null)
					{
						set = SpriteFrameSheet.Create(texture);
					}
				}
			}
			return set;
		}
	}
}
