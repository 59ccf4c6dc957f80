namespace Pulse.Resource.Sprite
{
	/// <summary>
	/// Представляет ресурс спрайта.
	/// </summary>
	public class SpriteResource
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="textureName">Имя текстуры.</param>
		/// <param name="frames">Кадры спрайта.</param>
		public SpriteResource(string textureName, SpriteFrameResource[] frames)
		{
			// The frames array is kept by reference; TextureName is a writable field while Frames
			// is readonly.
			TextureName = textureName;
			Frames = frames;
		}

		/// <summary>
		/// Имя текстуры.
		/// </summary>
		public string TextureName;

		/// <summary>
		/// Кадры спрайта.
		/// </summary>
		public readonly SpriteFrameResource[] Frames;
	}
}
