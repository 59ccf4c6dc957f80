/*
 * Layout of a PVR texture header: thirteen uint fields packed with no padding. Its size is
 * therefore 13 × 4 = 52 bytes, matching the raw header bytes.
 */
using System.Runtime.InteropServices;

namespace Pulse.Images
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct PvrHeader
    {
        public uint version;
        public uint flags;
        public uint pixels_format;
        public uint pixels_format2;
        public uint colorspace;
        public uint channel_type;
        public uint height;
        public uint width;
        public uint depth;
        public uint num_surfaces;
        public uint num_faces;
        public uint mitmap_count;
        public uint metadata_size;
    }
}
