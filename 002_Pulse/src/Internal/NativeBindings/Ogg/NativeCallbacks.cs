using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Ogg
{
	/// <summary>
	/// vorbisfile's ov_callbacks, passed by value to ov_open_callbacks: read, seek, close and tell,
	/// in that order. No close function is given, so vorbisfile leaves the stream to its owner.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	internal struct NativeCallbacks
	{
		public ReadFunctionDelegate ReadFunction;
		public SeekFunctionDelegate SeekFunction;
		public IntPtr CloseFunction;
		public TellFunctionDelegate TellFunction;
	}
}
