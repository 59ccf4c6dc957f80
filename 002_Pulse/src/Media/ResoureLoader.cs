/*
 * Declares the provider contracts that turn a Stream into decoded media. These cover images, scene
 * and sprite resources, polyline and texture sheets, meshes, skinned meshes, particles, bitmap and
 * TTF fonts, and video and audio decoders. Each method takes its whole source as a Stream. Only
 * the image provider has an extra overload, which takes an ImageOption.
 */
using System.IO;
using Pulse.Images;
using Pulse.Resource.SceneJson;
using Pulse.Resource.Sprite;
using Pulse.BitmapFont;
using Pulse.TtfFont;
using Pulse.Audio;
using Pulse.Video;
using Pulse.Graphics;
using Pulse.Resource.TextureSheet;
using Pulse.Resource.Mesh;
using Pulse.Resource.SkinnedMesh;
using Pulse.Resource.Particles;

namespace Pulse.Media
{
	public interface IImageProvider
	{
		Image Decode (Stream stream, ImageOption option);
		Image Decode (Stream stream);
	}

	public interface IResourceProvider
	{
		SceneResource GetSceneResource (Stream stream);
		SpriteResource GetSpriteResource (Stream stream);
		PolylineSheet GetPolylineSheet (Stream stream);
		TextureSheetResource GetTextureSheet (Stream stream);
		MeshResource GetMeshResource (Stream stream);
		SkinnedMeshResource GetSkinnedMeshResource (Stream stream);
		ParticlesResource GetParticlesResource (Stream stream);
	}

	public interface IFontProvider
	{
		BitmapFontResource GetBitmapFontResource (Stream stream);
		TtfResource GetTtfResource (Stream stream);
	}

	public interface IVideoDecoderProvider
	{
		IVideoDecoder GetVideoDecoder (Stream stream);
	}

	public interface IAudioDecoderProvider
	{
		IAudioDecoder GetAudioDecoder(Stream stream);
	}
}
