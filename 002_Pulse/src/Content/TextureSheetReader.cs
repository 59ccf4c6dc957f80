/*
 * Reads a texture sheet: the IResourceProvider parses the stream into frame records, and each
 * record names its own texture. That name is resolved against the directory of the sheet's
 * resource name and loaded through the content manager. Each record becomes one TextureFrame with
 * its SourceFrame, and a null resource gives a null sheet.
 */
using System.IO;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Media;
using Pulse.Platform;
using Pulse.Resource.TextureSheet;

namespace Pulse.Content
{
	public class TextureSheetReader: IContentTypeReader<TextureSheet>
    {
        /// <summary> 
        /// Constructor
        /// </summary>
        public TextureSheetReader() {}

        public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

        public TextureSheet ReadType(TypeReaderContext context, object instance)
		{
            MediaProviders mediaProviders = context.Support.MediaProviders;
            IResourceProvider provider = mediaProviders.GetProvider <IResourceProvider>();
            TextureSheetResource resource = provider.GetTextureSheet(context.Stream);
			if (resource != null)
			{
                TextureFrameResource[] resourceFrames = resource.TextureFrames;
                IContentManager manager = context.Support.ContentManager;
                // Every frame's texture name is combined with this directory before loading.
                string path = manager.GetDirectoryName (context.ResourceInfo.Name);

                TextureFrame[] textureFrames = new TextureFrame[resourceFrames.Length];
                for (int i = 0; i < resourceFrames.Length; i++)
                {
                    TextureFrameResource frameRes = resourceFrames[i];
                    string texturePath = manager.CombinePath(path, frameRes.TextureName);
                    Texture2D texture = manager.Load<Texture2D>(texturePath);
                    // Index i here matches frame i of the resource, so frame order is preserved.
                    textureFrames[i] = new TextureFrame(texture, frameRes.SourceFrame); 
                }

                return new TextureSheet(textureFrames);
            }
            return null;    
		} 
	}
}
