namespace Pulse.Internal.NativeBindings.Ogg
{
	/// <summary>
	/// The whence argument of vorbisfile's seek callback: C's SEEK_SET, SEEK_CUR and SEEK_END.
	/// </summary>
	public enum NativeSeekMode
	{
		Set = 0,
		Cur = 1,
		End = 2
	}
}
