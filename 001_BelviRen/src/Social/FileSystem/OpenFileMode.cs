/*
 * Open modes numbered like System.IO.FileMode, from CreateNew as 1 to Append as 6.
 */
namespace BelviRen.Social.FileSystem
{
    public enum OpenFileMode
    {
        CreateNew = 1,
        Create = 2,
        Open = 3,
        OpenOrCreate = 4,
        Truncate = 5,
        Append = 6
    }
}
