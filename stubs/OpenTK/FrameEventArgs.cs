// Stands in for OpenTK.FrameEventArgs of Xamarin's OpenTK: the seconds since the last frame.
using System;

namespace OpenTK
{
	public class FrameEventArgs : EventArgs
	{
		public FrameEventArgs(double elapsed)
		{
			Time = elapsed;
		}

		public double Time { get; private set; }
	}
}
