using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.Ogg
{
	/// <summary>
	/// Room for vorbisfile's OggVorbis_File, which only the native side reads and writes. Its size
	/// depends on the platform and the decoder; 1024 bytes hold it on 32-bit and 64-bit platforms.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1024)]
	internal struct NativeOggVorbisFile
	{
	}
}
