/*
 * Share modes with the same numeric values as System.IO.FileShare, where Delete and Inheritable
 * are separate bits.
 */
namespace BelviRen.Social.FileSystem
{
    public enum FileShareMode
    {
        None = 0,
        Read = 1,
        Write = 2,
        ReadWrite = 3,
        Delete = 4,
        Inheritable = 16
    }
}
