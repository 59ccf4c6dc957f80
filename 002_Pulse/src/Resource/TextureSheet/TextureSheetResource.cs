namespace Pulse.Resource.TextureSheet
{
	/// <summary>
	/// Представляет ресурс текстурного листа.
	/// </summary>
	public class TextureSheetResource
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="textureFrames">Массив ресурсов текстурных фреймов.</param>
		public TextureSheetResource(TextureFrameResource[] textureFrames)
		{
			// The array is kept by reference, so callers share it with this resource.
			TextureFrames = textureFrames;
		}

		/// <summary>
		/// Массив ресурсов текстурных фреймов.
		/// </summary>
		public readonly TextureFrameResource[] TextureFrames;
	}
}
