using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Pulse.Graphics;
using Pulse.Resource.Mesh;
using Pulse.Resource.Particles;
using Pulse.Resource.Polyline;
using Pulse.Resource.SceneJson;
using Pulse.Resource.SkinnedMesh;
using Pulse.Resource.Sprite;
using Pulse.Resource.TextureSheet;

namespace Pulse.Media
{
	/// <summary>
	/// Reads the engine's resource files: each is JSON, given to the JSON provider of its kind,
	/// except a sprite sheet, which may also be binary.
	/// </summary>
	public class DefaultResourceProvider : IResourceProvider
	{
		private readonly JsonSceneProvider _sceneProvider = new JsonSceneProvider();

		public SceneResource GetSceneResource(Stream stream)
		{
			return _sceneProvider.GetSceneResource(ReadJson(stream));
		}

		/// <summary>
		/// The binary check reads the signature, so the stream is rewound before either reader.
		/// </summary>
		public SpriteResource GetSpriteResource(Stream stream)
		{
			if (SpriteBinaryProvider.IsCompatible(stream))
			{
				stream.Seek(0, SeekOrigin.Begin);
				return SpriteBinaryProvider.GetSpriteResource(stream);
			}
			stream.Seek(0, SeekOrigin.Begin);
			return SpriteFramesJsonProvider.GetSpriteResource(ReadJson(stream));
		}

		public PolylineSheet GetPolylineSheet(Stream stream)
		{
			return PolylineSheetJsonProvider.GetPolylineSheet(ReadJson(stream));
		}

		public TextureSheetResource GetTextureSheet(Stream stream)
		{
			return TextureSheetJsonProvider.GetTextureSheet(ReadJson(stream));
		}

		public MeshResource GetMeshResource(Stream stream)
		{
			return MeshJsonProvider.GetMeshResource(ReadJson(stream));
		}

		public SkinnedMeshResource GetSkinnedMeshResource(Stream stream)
		{
			return SkinnedMeshJsonProvider.GetSkinnedMeshResource(ReadJson(stream));
		}

		public ParticlesResource GetParticlesResource(Stream stream)
		{
			return ParticlesJsonProvider.GetParticlesResource(ReadJson(stream));
		}

		/// <summary>
		/// Parses the JSON into the values that the JSON providers take: dictionaries, object[]
		/// arrays, int or decimal numbers, strings, bools and nulls. A document that is not an
		/// object gives null.
		/// </summary>
		private static Dictionary<string, object> ReadJson(Stream stream)
		{
			using (var document = JsonDocument.Parse(stream))
			{
				return ToValue(document.RootElement) as Dictionary<string, object>;
			}
		}

		private static object ToValue(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (var property in element.EnumerateObject())
						dict[property.Name] = ToValue(property.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (var item in element.EnumerateArray())
						list.Add(ToValue(item));
					return list.ToArray();
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					int number;
					return element.TryGetInt32(out number) ? (object)number : element.GetDecimal();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
