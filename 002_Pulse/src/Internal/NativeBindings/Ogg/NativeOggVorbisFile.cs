using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Ogg
{
	/// <summary>
	/// Room for vorbisfile's OggVorbis_File, which only the native side reads and writes. It is 944
	/// bytes on 64-bit Linux and smaller with Tremor on 32-bit Android.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1024)]
	internal struct NativeOggVorbisFile
	{
	}
}
