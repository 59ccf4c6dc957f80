namespace Pulse.Utils
{
    /// <summary>
    /// Reads little-endian values straight from memory. Positions count bytes from the pointer the
    /// reader was made with; nothing is bounds checked.
    /// </summary>
    public unsafe class UnsafeBinaryReader
    {
        public enum SeekOrigin
        {
            Begin,
            Current
        }

        readonly byte* _start;
        byte* _current;

        public UnsafeBinaryReader(byte* buffer)
        {
            _start = buffer;
            _current = buffer;
        }

        public long Position
        {
            get { return _current - _start; }
        }

        public byte* CurrentPointer
        {
            get { return _current; }
        }

        public void SetPosition(long position, SeekOrigin origin)
        {
            _current = origin == SeekOrigin.Begin ? _start + position : _current + position;
        }

        public int ReadInt32()
        {
            int value = _current[0] | (_current[1] << 8) | (_current[2] << 16) | (_current[3] << 24);
            _current += 4;
            return value;
        }

        public uint ReadUInt32()
        {
            return (uint)ReadInt32();
        }
    }
}
