namespace Pulse.Graphics
{
	// A TextureSheet is a container to quickly access organized frames within a texture 'sheet'. 
	public class TextureSheet : DisposableResource
	{
		public readonly TextureFrame[] FrameArray;

		public TextureSheet(TextureFrame[] frameArray)
		{
			// The sheet owns the frames and disposes each one with itself.
			FrameArray = frameArray;
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				var length = FrameArray.Length;
				for(int i = 0; i < length; ++i)
				{
					// Each frame releases its texture reference, so disposing the sheet returns
					// every reference its frames took.
					FrameArray[i].Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
	}
}
