/*
 * Disposable source of PCM audio that fills a caller's buffer, may support seeking, and reports
 * its format, length and duration.
 */
using System;

namespace Pulse.Audio
{
    public interface IAudioDecoder : IDisposable
    {
        int Read(byte[] buffer, int offset, int length);
        bool CanSeek();
        long Seek(long offset);
        long PcmLength { get; }
        PcmFormat Format { get; }
        double Duration { get; }
    }
}
