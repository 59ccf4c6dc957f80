/*
 * A master volume voice: setting Volume only raises VolumeChange with the new value, and listeners
 * apply it.
 */
using System;

namespace Pulse.Audio
{
	public class MasteringVoice : AudioVoice
	{
		public event Action<float> VolumeChange;

		public MasteringVoice(AudioDevice device)
			: base(device)
		{
		}

		protected override void SetVolume(float volume)
		{
			if(VolumeChange != null)
			{
				VolumeChange(volume);
			}
		}
	}
}
