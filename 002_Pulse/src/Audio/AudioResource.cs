/*
 * Base for audio resources derived from DisposableResource, holding their owning device.
 */
namespace Pulse.Audio
{
	public abstract class AudioResource : DisposableResource
	{
		public readonly AudioDevice AudioDevice;

		protected AudioResource(AudioDevice audioDevice)
		{
			AudioDevice = audioDevice;
		}
	}
}
