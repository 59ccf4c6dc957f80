using System.Collections.Generic;
using Pulse.Json;
using Pulse.Resource.CommonJson;

namespace Pulse.Resource.Sprite
{
	/// <summary>
	/// Представляет описание кадра спрайта.
	/// </summary>
	public class SpriteFrameDescription
	{
		/// <summary>
		/// Прямоугольник исходного изображения в текстуре.
		/// </summary>
		[JsonMember("frame", IsRequired = true)]
		public RectangleDescription SourceRectangle;

		/// <summary>
		/// Смещение изображения до пересечения с прямоугольником.
		/// </summary>
		[JsonMember("spriteSourceSize", IsRequired = true)]
		public PointDescription Offset;

		/// <summary>
		/// Размер исходного изображения.
		/// </summary>
		[JsonMember("sourceSize", IsRequired = true)]
		public SizeDescription Dimension;

		/// <summary>
		/// Девяти-срез.
		/// </summary>
		[JsonMember("ninePatch", IsRequired = false)]
		public RectangleDescription NinePatch;
	}

	/// <summary>
	/// Представляет описание спрайта.
	/// </summary>
	public class SpriteFramesDescription
	{
		/// <summary>
		/// Метаинформация.
		/// </summary>
		[JsonMember("meta", IsRequired = true)]
		public MetaInfo MetaInfo;

		/// <summary>
		/// Кадры спрайта.
		/// </summary>
		[JsonMember("frames", IsRequired = true)]
		public SpriteFrameDescription[] SpriteFrames;
	}

	/// <summary>
	/// Провайдер ресурсов для JSON-спрайтов.
	/// </summary>
	public static class SpriteFramesJsonProvider
	{
		/// <summary>
		/// Конвертирует файл, представленный в виде структуры данных, в ресурс-спрайт.
		/// </summary>
		/// <param name="dict">Cловарь значений JSON-файла.</param>
		/// <returns>Ресурс-спрайт.</returns>
		public static SpriteResource GetSpriteResource(Dictionary<string, object> dict)
		{
			// A null dictionary gives a null resource.
			if(null == dict)
				return null;

			var sprites = JsonDeserializer.Deserialize<SpriteFramesDescription>(dict);

			// Meta and frames are required by the description, so both are expected to be present
			// here.
			var textureName = sprites.MetaInfo.TextureName;
			var spriteFrames = sprites.SpriteFrames;
			var framesCount = spriteFrames.Length;
			var frames = new SpriteFrameResource[framesCount];

			for(var i = 0; i < framesCount; i++)
			{
				var spriteFrame = spriteFrames[i];

				var frame = new SpriteFrameResource
				{
					SourceRectangle = new Rectangle(
						spriteFrame.SourceRectangle.X,
						spriteFrame.SourceRectangle.Y,
						spriteFrame.SourceRectangle.Width,
						spriteFrame.SourceRectangle.Height
						),
					Offset = new Point(spriteFrame.Offset.X, spriteFrame.Offset.Y),
					Dimension = new Size(spriteFrame.Dimension.Width, spriteFrame.Dimension.Height),
					NinePatch = new Rectangle(
						spriteFrame.NinePatch.X,
						spriteFrame.NinePatch.Y,
						spriteFrame.NinePatch.Width,
						spriteFrame.NinePatch.Height
					)
				};

				frames[i] = frame;
			}

			// Frames keep the order of the JSON array, so a frame index refers to its position in
			// the file.
			return new SpriteResource(textureName, frames);
		}
	}
}
