namespace Pulse.Graphics
{
	// A TextureFrame is considered an unmanaged heap resource that can represent an image or part of an image from a unmamanaged texture.
	public class TextureFrame : DisposableResource
	{
		public readonly Texture2D Texture;
		public readonly Rectangle SourceRectangle;

		public TextureFrame(Texture2D texture, Rectangle sourceRectangle)
		{
			Texture = texture;
			// Every frame holds its own reference, so the shared texture outlives any frame still
			// using it.
			Texture.AddReference();

			SourceRectangle = sourceRectangle;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Returns the reference taken in the constructor; skipped on the finalizer path.
				Texture.Release();
			}
			
			base.Dispose(disposing);
		}
	}
	
}
