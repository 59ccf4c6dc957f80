namespace Pulse
{
	/// <summary>
	/// Special pass for pulser. Pulser don't updated in fixed time steps.
	/// Pulser can update only per one frame. This measure reduces frame distortion. 
	/// </summary>
	public class PulserPass : AbstractPass<IManualFramePulse>
	{
		/// <summary>
		/// Passed to every pulser so each can tell which frame the pulse belongs to.
		/// </summary>
		public uint FrameUid;

		public PulserPass(int capacity)
			: base(capacity)
		{
		}

		protected override void DoPass(GameTime time)
		{
			// Pulsers receive elapsed time in milliseconds.
			var delta = (float)time.ElapsedTime.TotalMilliseconds;

			for (var i = 0; i < ItemsInternal.Count; i++)
				ItemsInternal[i].Pulsate(FrameUid, delta);
		}
	}
}
