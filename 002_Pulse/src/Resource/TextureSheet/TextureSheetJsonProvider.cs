using System.Collections.Generic;
using Pulse.Json;
using Pulse.Resource.CommonJson;

namespace Pulse.Resource.TextureSheet
{
	/// <summary>
	/// Провайдер ресурсов для JSON-описания текстурных листов.
	/// </summary>
	public static class TextureSheetJsonProvider
	{
		/// <summary>
		/// Конвертирует файл, представленный в виде структуры данных, в ресурс-текстурный лист.
		/// </summary>
		/// <param name="dict">Cловарь значений JSON-файла.</param>
		/// <returns>Ресурс-текстурный лист.</returns>
		public static TextureSheetResource GetTextureSheet(Dictionary<string, object> dict)
		{
			// A null dictionary gives a null resource.
			if(null == dict)
				return null;

			// The dictionary is deserialized directly as an array of frame descriptions.
			var textureFrameDescriptions = JsonDeserializer.Deserialize<TextureFrameDescription[]>(dict);

			var textureFrames = new TextureFrameResource[textureFrameDescriptions.Length];

			for(var i = 0; i < textureFrames.Length; i++)
			{
				var textureFrame = textureFrameDescriptions[i];

				// Each frame is converted into a resource whose rectangle is copied field by field
				// from the description.
				textureFrames[i] = new TextureFrameResource
				{
					TextureName = textureFrame.TextureName,
					SourceFrame = new Rectangle(
						textureFrame.SourceRect.X,
						textureFrame.SourceRect.Y,
						textureFrame.SourceRect.Width,
						textureFrame.SourceRect.Height
						)
				};
			}

			return new TextureSheetResource(textureFrames);
		}
	}
}
