/*
 * Decodes video frames from a stream through native Vpx calls. The constructor wraps the stream in
 * a VpxIOSystem behind a native binding, creates the decoder and maps its native description into
 * a YUV description. DecodeFrame fills one reused frame object with plane pointers from the native
 * image. Dispose drops the stream reference and frees the decoder and the binding.
 */
using Pulse.Internal.NativeBindings.Vpx;
using System.IO;
using System.Runtime.InteropServices;
using System;

namespace Pulse.Video.VpxDecoder
{
	internal class VpxVideoDecoder : Disposable, IVideoDecoder
	{
		readonly Stream _stream;

		readonly IntPtr _decoder;

		readonly VideoDescriptionYuv _videoDesc;

		readonly VpxIoSystemNativeBinding _ioBinding;

		/// <summary>
		/// Holds the last decoded frame number plus one, so its initial 0 never matches a valid
		/// request.
		/// </summary>
		int _currentFrameNumber;

		public VpxVideoDecoder (Stream stream)
			: this (stream, 1024 * 5)
		{
		}

		/// <summary>
		/// One frame object is returned by every DecodeFrame call, so each decode overwrites what
		/// earlier callers received.
		/// </summary>
		readonly VideoFrameYuvRaw _frame = new VideoFrameYuvRaw ();

		public VpxVideoDecoder (Stream stream, int capacity)
		{
			_stream = stream;
			// Balanced by the Release call in Dispose when disposing is true.
			_stream.AddReference ();
			_ioBinding = new VpxIoSystemNativeBinding (new VpxIOSystem (stream, capacity));
			_decoder = Vpx.CreateDecoder (_ioBinding.WebMIO);

			var desc = new Vpx.VideoDescription ();
			Vpx.GetVideoDescription (_decoder, ref desc);

			_videoDesc = new VideoDescriptionYuv {
				FrameFormat = VideoFrameFormat.Yuv,
				FrameWidth = desc.FrameWidth,
				FrameHeight = desc.FrameHeight,
				TotalFrames = desc.TotalFrames,
				FrameRate = desc.FrameRate,
				Alpha = desc.Alpha,
				PremultAlpha = desc.Alpha,
				ABufferSize = new Size (desc.YAFrameWidth, desc.YAFrameHeight),
				FrameBufferSize = new Size (desc.YAFrameWidth, desc.YAFrameHeight),
				UBufferSize = new Size (desc.UVFrameWidth, desc.UVFrameHeight),
				VBufferSize = new Size (desc.UVFrameWidth, desc.UVFrameHeight),
				UvTexCoordScale = Vector2D.One
			};
		}

		public VideoFrameRaw DecodeFrame (int frameNumber)
		{
			_frame.FrameNumber = frameNumber;
			// Asking for frame 4 twice decodes only once, since the stored value 5 equals 4 + 1 on
			// the second call.
			if (frameNumber + 1 != _currentFrameNumber) {
				var framePtr = Vpx.DecodeFrame (_decoder, frameNumber);
				var frame = (Vpx.Image)Marshal.PtrToStructure (framePtr, typeof(Vpx.Image));
				_frame.FrameBuffer = frame.planes [0];
				_frame.VBuffer = frame.planes [1];
				_frame.UBuffer = frame.planes [2];
				_frame.ABuffer = frame.planes [3];

				_currentFrameNumber = frameNumber + 1;
			}

			return _frame;
		}

		public VideoDescription Description { get { return _videoDesc; } }

		protected override void Dispose (bool disposing)
		{
			if (disposing) {
				_stream.Release ();
			}

			// Native cleanup runs even on the finalizer path, and the decoder is deleted before
			// the binding it reads through is disposed.
			if (_decoder != IntPtr.Zero) {
				Vpx.DeleteDecoder (_decoder);
			}
			_ioBinding.Dispose ();
		}

		public static bool IsCompatible (Stream ms)
		{
			bool isCompatible = true;
			var header = new byte[4];
			ms.Read (header, 0, 4);
			var headerEncoding = new byte[] {
				0x1A,
				0x45,
				0xDF,
				0xA3
			};
			for (int i = 0; i < headerEncoding.Length && isCompatible; i++) {
				isCompatible = header [i] == headerEncoding [i];
			}

			return isCompatible;
		}
	}

}
