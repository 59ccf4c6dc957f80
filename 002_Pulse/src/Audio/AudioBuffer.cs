/*
 * Keeps a PCM byte array pinned so that its address can go to the subclass's SubmitData. The pin
 * is replaced whenever the array is swapped and is released on dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse.Audio
{
	public abstract class AudioBuffer : Disposable
	{
		private byte[] _dataBuffer;
		private GCHandle _handle;

		protected AudioBuffer(byte[] buffer)
		{
			PcmDataBuffer = buffer;
		}

		public byte[] PcmDataBuffer
		{
			get
			{
				return _dataBuffer;
			}
			// The old pin is freed before the new array is pinned, so each array stays pinned only
			// while it is the current one.
			set
			{
				_dataBuffer = value;
				if (_handle.IsAllocated)
				{
					_handle.Free();
				}

				_handle = GCHandle.Alloc(_dataBuffer, GCHandleType.Pinned);
			}
		}

		/// <summary>
		/// pcmDataSize is passed through as given, so it can cover only part of the array.
		/// </summary>
		public void SubmitDataBuffer(PcmFormat format, int pcmDataSize)
		{
			SubmitData(format, _handle.AddrOfPinnedObject(), pcmDataSize);
		}

		protected abstract void SubmitData(PcmFormat format, IntPtr data, int dataSize);

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if (_handle.IsAllocated)
				{
					_handle.Free();
				}
			}
		}
	}
}
