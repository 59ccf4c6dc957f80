/*
 * Plain description of PCM audio: channel count, bits per sample and sample rate.
 */
namespace Pulse.Audio
{
    public struct PcmFormat
    {
        public int Channels;
        public int Bits;
        public int SampleRate;
    }
}
