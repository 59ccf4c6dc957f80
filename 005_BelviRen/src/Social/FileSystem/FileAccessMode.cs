/*
 * Mirrors the System.IO.FileAccess values, so a cast keeps each member's meaning.
 */
using System.IO;

namespace BelviRen.Social.FileSystem
{
    public enum FileAccessMode
    {
        Read = FileAccess.Read,
        Write = FileAccess.Write,
        ReadWrite = FileAccess.ReadWrite
    }
}
