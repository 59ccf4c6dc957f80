/*
 * Wraps a whole sound as one device buffer. The data is submitted once at construction, and the
 * buffer is held until the resource is disposed.
 */
namespace Pulse.Audio
{
	public class SoundResource : AudioResource
	{
		public readonly PcmFormat Format;
		public readonly AudioBuffer AudioBuffer;

		public SoundResource(AudioDevice device, PcmFormat format, byte[] data)
			: base(device)
		{
			Format = format;
			AudioBuffer = device.CreateAudioBuffer(data);
			this.AudioBuffer.SubmitDataBuffer(format, data.Length);
			// This AddReference is balanced by the Release in Dispose.
			AudioBuffer.AddReference();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				AudioBuffer.Release();
			}

			base.Dispose(disposing);
		}
	}
}
