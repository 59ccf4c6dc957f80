/*
 * Binds the OpenSL ES playback wrapper exported by libOpenSLAndroid.so. An engine is created
 * first, and players are made from it with a channel count, sample format and sampling rate.
 * Players are then played, paused, stopped, given buffers and queried. Most calls return the Error
 * enum, so callers compare the result with SL_RESULT_SUCCESS. EngineDone and PlayerDone release
 * their handles and return nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse.Internal.NativeBindings.OpenSL
{
	internal static class SL
	{
		/// <summary>
		/// Every import below uses this calling convention, which matches the Cdecl callback
		/// delegate.
		/// </summary>
		const CallingConvention CallConvention = CallingConvention.Cdecl;
		const string libName = "libOpenSLAndroid.so";
		/// <summary>
		/// Native code calls this with the buffer queue interface and the instance pointer given to
		/// RegisterCallback. The delegate object must stay referenced while it is registered, or
		/// the garbage collector can free it.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate void BufferQueueDelegate(IntPtr slBufferQueueItf, IntPtr instance);

		/// <summary>
		/// OpenSL ES 1.1 API Reference, Chapter 8.2, Page 52.
		/// </summary>
		public enum PlayerState { SL_PLAYSTATE_STOPPED = 1,
			/// <summary>
			/// Values start at 1, matching the native play-state constants.
			/// </summary>
			SL_PLAYSTATE_PAUSED = 2, SL_PLAYSTATE_PLAYING = 3 }

		public enum BufferState { SL_PLAYSTATE_BUFFER_FINISH = 0x4, // already user defined, +0x4 for legacy code compatibility
			SL_PLAYSTATE_BUFFER_OK = 0x5
		}

		/// <summary>
		/// OpenSL ES 1.1 API Reference, Chapter 9.2, Page 61.
		/// </summary>
		public enum Error
		{
			/// <summary>
			/// Members take implicit values counting up from 0, so their order must match the
			/// native result codes. Inserting a member would shift every value after it.
			/// </summary>
			SL_RESULT_SUCCESS,
			SL_RESULT_PRECONDITIONS_VIOLATED,
			SL_RESULT_PARAMETER_INVALID,
			SL_RESULT_MEMORY_FAILURE,
			SL_RESULT_RESOURCE_ERROR,
			SL_RESULT_RESOURCE_LOST,
			SL_RESULT_IO_ERROR,
			SL_RESULT_BUFFER_INSUFFICIENT,
			SL_RESULT_CONTENT_CORRUPTED,
			SL_RESULT_CONTENT_UNSUPPORTED,
			SL_RESULT_CONTENT_NOT_FOUND,
			SL_RESULT_PERMISSION_DENIED,
			SL_RESULT_FEATURE_UNSUPPORTED,
			SL_RESULT_INTERNAL_ERROR,
			SL_RESULT_UNKNOWN_ERROR,
			SL_RESULT_OPERATION_ABORTED,
			SL_RESULT_CONTROL_LOST
		}

		// OpenSL ES 1.1, Section 9.27, Page 107.
		public enum SampleFormat
		{
			/// <summary>
			/// Each value equals its bit count, so 16-bit PCM passes 16.
			/// </summary>
			SL_PCMSAMPLEFORMAT_FIXED_8 = 8,
			SL_PCMSAMPLEFORMAT_FIXED_16 = 16,
			SL_PCMSAMPLEFORMAT_FIXED_20 = 20,
			SL_PCMSAMPLEFORMAT_FIXED_24 = 24,
			SL_PCMSAMPLEFORMAT_FIXED_28 = 28,
			SL_PCMSAMPLEFORMAT_FIXED_32 = 32,
		}

		// OpenSL ES 1.1 API Reference, Chapter 9.27.
		public enum SamplingRate
		{
			/// <summary>
			/// Rates are in milliHertz as OpenSL ES defines them, so 44.1 kHz is 44100000.
			/// </summary>
			SL_SAMPLINGRATE_8 = 8000000,
			SL_SAMPLINGRATE_11_025 = 11025000,
			SL_SAMPLINGRATE_12 = 12000000,
			SL_SAMPLINGRATE_16 = 16000000,
			SL_SAMPLINGRATE_22_05 = 22050000,
			SL_SAMPLINGRATE_24 = 24000000,
			SL_SAMPLINGRATE_32 = 32000000,
			SL_SAMPLINGRATE_44_1 = 44100000,
			SL_SAMPLINGRATE_48 = 48000000,
			SL_SAMPLINGRATE_64 = 64000000,
			SL_SAMPLINGRATE_88_2 = 88200000,
			SL_SAMPLINGRATE_96 = 96000000,
			SL_SAMPLINGRATE_192 = 192000000,
		}

		#region Class Specific Methods

		/// <summary>
		/// The engine handle written here is the one that CreatePlayer and EngineDone take.
		/// </summary>
		[DllImport(libName, EntryPoint = "CreateEngine", CallingConvention = CallConvention)]
		internal static extern Error CreateEngine(out IntPtr engine);

		[DllImport(libName, EntryPoint = "EngineDone", CallingConvention = CallConvention)]
		internal static extern void EngineDone(IntPtr engine);

		/// <summary>
		/// Takes an engine handle and writes the new player handle through the out parameter; the
		/// Error result reports success or failure.
		/// </summary>
		[DllImport(libName, EntryPoint = "CreatePlayer", CallingConvention = CallConvention)]
		internal static extern Error CreatePlayer(IntPtr engine, out IntPtr player, 
			int channels, SampleFormat bitsPerSample, SamplingRate sampleRate);

		[DllImport(libName, EntryPoint = "PlayerDone", CallingConvention = CallConvention)]
		internal static extern void PlayerDone(IntPtr player);

		[DllImport(libName, EntryPoint = "Play", CallingConvention = CallConvention)]
		internal static extern Error Play(IntPtr player);

		[DllImport(libName, EntryPoint = "Pause", CallingConvention = CallConvention)]
		internal static extern Error Pause(IntPtr player);

		[DllImport(libName, EntryPoint = "Stop", CallingConvention = CallConvention)]
		internal static extern Error Stop(IntPtr player);

		[DllImport(libName, EntryPoint = "GetPlayerState", CallingConvention = CallConvention)]
		internal static extern Error GetPlayerState(IntPtr player, out PlayerState state);

		[DllImport(libName, EntryPoint = "GetBufferState", CallingConvention = CallConvention)]
		internal static extern Error GetBufferState(IntPtr player, out BufferState state);

		[DllImport(libName, EntryPoint = "SetVolume", CallingConvention = CallConvention)]
		internal static extern Error SetVolume(IntPtr player, short level);

		[DllImport(libName, EntryPoint = "SetStereoPosition", CallingConvention = CallConvention)]
		internal static extern Error SetStereoPosition(IntPtr player, short stereoPosition);

		[DllImport(libName, EntryPoint = "SetBuffer", CallingConvention = CallConvention)]
		internal static extern Error SetBuffer(IntPtr player, IntPtr buffer, int size);

		[DllImport(libName, EntryPoint = "RegisterCallback", CallingConvention = CallConvention)]
		internal static extern Error RegisterCallback(
			IntPtr player, BufferQueueDelegate callback, IntPtr instance);

		[DllImport(libName, EntryPoint = "ClearQueue", CallingConvention = CallConvention)]
		internal static extern Error ClearQueue(IntPtr player);

		[DllImport(libName, EntryPoint = "RegisterFinishBufferCallback", CallingConvention = CallConvention)]
		internal static extern Error RegisterFinishBufferCallback(IntPtr player);

		#endregion
	}
}
