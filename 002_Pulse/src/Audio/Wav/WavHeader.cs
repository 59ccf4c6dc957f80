/*
 * Mutable record of the fields of a WAV header, plus the stream position of the sample data.
 */
namespace Pulse.Audio.Wav
{
    public struct WavHeader
    {
        public byte[] FileDescription;
        public uint FileSize;
        public byte[] WavDescription;
        public byte[] FormatDescription;
        public uint SectionSize;
        public ushort WaveType;
        public ushort Channels;
        public uint SamplePerSec;
        public uint BytesPerSec;
        public ushort BlockAlignment;
        public ushort BitsPerSample;
        public uint DataDescription;
        public uint DataSize;
        /// <summary>
        /// This is held as a long, unlike the uint fields read from the header itself.
        /// </summary>
        public long DataOffset;
    }
}
