/*
 * Mirrors all six System.IO.FileShare members one for one, so a cast to FileShare keeps each
 * member's meaning.
 */
using System.IO;

namespace BelviRen.Social.FileSystem
{
    public enum FileShareMode
    {
        None = FileShare.None,
        Read = FileShare.Read,
        Write = FileShare.Write,
        ReadWrite = FileShare.ReadWrite,
        Delete = FileShare.Delete,
        Inheritable = FileShare.Inheritable
    }
}
