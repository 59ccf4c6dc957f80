using Pulse.Internal.NativeBindings.Bink;
using Pulse.Internal.NativeBindings.Bink.BinkNativeWrapper;
using System;
using System.IO;

namespace Pulse.Video.Bink
{
    internal partial class BinkVideoDecoder : Disposable, IVideoDecoder
    {
        private int _currentFrameNumber;
        private int _texturesIndex;

        private readonly VideoFrameYuvRaw[] _frames;
        private readonly VideoDescriptionYuv _videoDesc;

        private readonly unsafe BINKFRAMEBUFFERS* _fb;

        private readonly Stream _stream;

        private readonly BinkIoSystemNativeBinding _ioBinding;
        private IntPtr _hBink;

        /// <summary>
        /// The default I/O buffer is 5 KB; larger reads grow it as needed.
        /// </summary>
        public BinkVideoDecoder(Stream stream) : this(stream, 5 * 1024)
        {
        }

        /// <summary>
        /// Reads three bytes and moves the stream position forward; a caller has to rewind before
        /// decoding.
        /// </summary>
        public static bool IsCompatible(Stream ms)
        {
            var fileIdentity = new byte[3];
            ms.Read(fileIdentity, 0, 3);

            // Accepts the "BIK" and "KB2" signatures.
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
        /// The cR plane goes to UBuffer and the cB plane to VBuffer; the frame only points into the
        /// decoder's buffers.
        /// </summary>
        private static void SetFrameData(ref BINKFRAMEPLANESET fp, VideoFrameYuvRaw fr)
        {
            fr.FrameBuffer = fp.YPlane.Buffer;
            fr.UBuffer = fp.cRPlane.Buffer;
            fr.VBuffer = fp.cBPlane.Buffer;
            fr.ABuffer = fp.APlane.Buffer;
        }

        /// <summary>
        /// The stream is released only on explicit dispose; the native handle and binding are freed
        /// on both paths.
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
                // Clearing the handle makes a second Dispose skip BinkClose.
                _hBink = IntPtr.Zero;
            }

            _ioBinding.Dispose();
        }
    }
}
