/*
 * Base for disposable audio objects that keep the device they belong to.
 */
namespace Pulse.Audio
{
	public abstract class AudioObject : Disposable
	{
		public readonly AudioDevice AudioDevice;

		protected AudioObject(AudioDevice audioDevice)
		{
			AudioDevice = audioDevice;
		}
	}
}
