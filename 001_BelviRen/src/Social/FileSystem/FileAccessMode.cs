/*
 * Access modes numbered like System.IO.FileAccess, so ReadWrite is Read | Write, 1 | 2 = 3.
 */
namespace BelviRen.Social.FileSystem
{
    public enum FileAccessMode
    {
        Read = 1,
        Write = 2,
        ReadWrite = 3
    }
}
