namespace Pulse.Graphics
{
	// A SpriteFrameSheet holds the sprite frames taken from a single texture.
	public class SpriteFrameSheet : DisposableResource
	{
		public readonly SpriteFrame[] FrameArray;
		public readonly Texture2D Texture;
		
		public readonly int FrameCount;
		public readonly double InverseFrameCount;

		public SpriteFrameSheet(Texture2D texture, SpriteFrame[] frameArray)
		{
			Texture = texture;
			// The sheet holds one texture reference for its lifetime, which Dispose returns.
			Texture.AddReference();

			FrameArray = frameArray;
			FrameCount = frameArray.Length;
			// An empty frame array leaves InverseFrameCount at 0 instead of dividing by zero.
			if(frameArray.Length > 0){ InverseFrameCount = 1.0 / FrameCount; }
		}

		// Creates a spriteframe which uses the entire texture as a frame.
		public static SpriteFrameSheet Create(Texture2D texture)
		{
			var frameArray = new[]{SpriteFrame.Create(texture)};
			return new SpriteFrameSheet(texture, frameArray);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Balances the AddReference made in the constructor; releasing on the finalizer
				// path is skipped.
				Texture.Release();
			}

			base.Dispose(disposing);
		}
	}	
}
