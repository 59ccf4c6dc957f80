/*
 * Decodes Bink video into native YUV planes, plus alpha when present. The constructor opens the
 * stream through a BinkIoSystem binding and copies size, frame count, rate and plane sizes from
 * the BINK structure into a VideoDescriptionYuv. It also points two VideoFrameYuvRaw objects at
 * Bink's two plane sets. DecodeFrame returns whichever of these holds the requested frame, so
 * returned objects are reused by later calls. Dispose closes the handle and the binding and
 * releases the stream reference.
 */
using Pulse.Internal.NativeBindings.Bink;
using static Pulse.Internal.NativeBindings.Bink.BinkNativeWrapper;
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Pulse.Video.Bink
{
    internal partial class BinkVideoDecoder : Disposable, IVideoDecoder
    {
        /// <summary>
        /// Bink's 1-based number of the last decoded frame, which equals the 0-based number of the
        /// next frame in sequence; it is 0 before any decode.
        /// </summary>
        private int _currentFrameNumber;
        /// <summary>
        /// Index into _frames of the plane set holding the last decoded frame.
        /// </summary>
        private int _texturesIndex;

        private readonly VideoFrameYuvRaw[] _frames;
        private readonly VideoDescriptionYuv _videoDesc;

        /// <summary>
        /// Taken from the BINK structure when the file is opened; supplies plane sizes, plane
        /// pointers and FrameNum.
        /// </summary>
        private readonly unsafe BINKFRAMEBUFFERS* _fb;

        private readonly Stream _stream;

        private readonly BinkIoSystemNativeBinding _ioBinding;
        private IntPtr _hBink;

        /// <summary>
        /// 5 * 1024 bytes is only the starting read buffer size; BinkIoSystem enlarges it when a
        /// read asks for more.
        /// </summary>
        public BinkVideoDecoder(Stream stream) : this(stream, 5 * 1024)
        {
        }

        /// <summary>
        /// Opens the video through the managed IO system, reads its header and takes the two plane
        /// sets that Bink decodes into by turns.
        /// </summary>
        public unsafe BinkVideoDecoder(Stream stream, int bufferSize)
        {
            _stream = stream;
            // This reference is released in Dispose, or at once below if opening fails.
            _stream.AddReference();
            _ioBinding = new BinkIoSystemNativeBinding(new BinkIoSystem(stream, bufferSize));
            _hBink = NativeMethods.BinkOpen(_ioBinding.HandleOfThis, (uint)(NativeConstants.BINKIOPROCESSOR | NativeConstants.BINKALPHA));
            // Since a throwing constructor leaves the caller no object to dispose, the binding and
            // the stream reference are released here before throwing Bink's own error text.
            if (_hBink == IntPtr.Zero)
            {
                _ioBinding.Dispose();
                _stream.Release();
                throw new InvalidDataException(Marshal.PtrToStringAnsi(NativeMethods.BinkGetError()));
            }

            var bink = (BINK)Marshal.PtrToStructure(_hBink, typeof(BINK));
            _fb = (BINKFRAMEBUFFERS*)bink.FrameBuffers;
            // The alpha plane is there only when the file has one and it was asked for.
            var alpha = _fb->Frame1.APlane.Buffer != IntPtr.Zero;
            // FrameRate divides FrameRate by FrameRateDiv, so for example 30000 and 1001 give
            // about 29.97. The Y and A buffers share the YA size, and U and V share the cRcB size.
            _videoDesc = new VideoDescriptionYuv
            {
                FrameFormat = VideoFrameFormat.Yuv,
                FrameWidth = bink.Width,
                FrameHeight = bink.Height,
                TotalFrames = bink.Frames,
                FrameRate = (float)bink.FrameRate / bink.FrameRateDiv,
                Alpha = alpha,
                PremultAlpha = alpha,
                FrameBufferSize = new Size((int)_fb->YABufferWidth, (int)_fb->YABufferHeight),
                ABufferSize = new Size((int)_fb->YABufferWidth, (int)_fb->YABufferHeight),
                UBufferSize = new Size((int)_fb->cRcBBufferWidth, (int)_fb->cRcBBufferHeight),
                VBufferSize = new Size((int)_fb->cRcBBufferWidth, (int)_fb->cRcBBufferHeight),
                UvTexCoordScale = Vector2D.One
            };

            // One frame object per Bink plane set; their pointers are set once here, and
            // DecodeFrame only chooses between the two objects.
            _frames = new[] { new VideoFrameYuvRaw(), new VideoFrameYuvRaw() };
            SetFrameData(ref _fb->Frame1, _frames[0]);
            SetFrameData(ref _fb->Frame2, _frames[1]);
        }

        /// <summary>
        /// Frames count from 0 here and from 1 in Bink. The same frame asked again is not decoded
        /// again; any frame but the next one is reached with BinkGoto first.
        /// </summary>
        public unsafe VideoFrameRaw DecodeFrame(int frameNumber)
        {
            // Trace: a first DecodeFrame(0) finds 1 != 0 and 0 == 0, so it decodes without seeking
            // and stores 1. DecodeFrame(1) then decodes in sequence and stores 2. A repeated
            // DecodeFrame(1) goes straight to the return, and DecodeFrame(5) after that seeks to
            // Bink frame 6.
            if (frameNumber + 1 != _currentFrameNumber)
            {
                if (frameNumber != _currentFrameNumber)
                {
                    NativeMethods.BinkGoto(_hBink, (uint)frameNumber + 1, 0);
                }
                NativeMethods.BinkDoFrame(_hBink);
                // FrameNum tells which of the two plane sets holds the frame just decoded.
                _texturesIndex = (int)_fb->FrameNum;
                NativeMethods.BinkNextFrame(_hBink);
                _currentFrameNumber = frameNumber + 1;
            }

            var frame = _frames[_texturesIndex];
            // The number is written onto a shared object, so any reference returned earlier for
            // the same plane set now shows this frame.
            frame.FrameNumber = frameNumber;
            return frame;
        }

        /// <summary>
        /// Reads three bytes from the current position and leaves the stream past them; with fewer
        /// bytes available, zeros stay in the array and both checks fail.
        /// </summary>
        public static bool IsCompatible(Stream ms)
        {
            var fileIdentity = new byte[3];
            ms.Read(fileIdentity, 0, 3);

            return (fileIdentity[0] == (byte)'B' && fileIdentity[1] == (byte)'I' && fileIdentity[2] == (byte)'K')
                ||(fileIdentity[0] == (byte)'K' && fileIdentity[1] == (byte)'B' && fileIdentity[2] == (byte)'2');
        }

        public VideoDescription Description
        {
            get
            {
                return _videoDesc;
            }
        }

        /// <summary>
        /// Copies only the plane pointers, not pixel data, so the frame object refers to Bink's
        /// plane memory directly.
        /// </summary>
        private static void SetFrameData(ref BINKFRAMEPLANESET fp, VideoFrameYuvRaw fr)
        {
            fr.FrameBuffer = fp.YPlane.Buffer;
            fr.UBuffer = fp.cRPlane.Buffer;
            fr.VBuffer = fp.cBPlane.Buffer;
            fr.ABuffer = fp.APlane.Buffer;
        }

        /// <summary>
        /// The stream reference is released only on an explicit dispose. The Bink handle is closed
        /// on either path, and before the IO binding it was opened with; it is then zeroed so a
        /// second call skips BinkClose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _stream.Release();
            }

            if (_hBink != IntPtr.Zero)
            {
                NativeMethods.BinkClose(_hBink);
                _hBink = IntPtr.Zero;
            }

            _ioBinding.Dispose();
        }
    }
}
