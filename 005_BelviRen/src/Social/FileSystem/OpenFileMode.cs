/*
 * Mirrors all six System.IO.FileMode members one for one, so a cast to FileMode keeps each
 * member's meaning.
 */
using System.IO;

namespace BelviRen.Social.FileSystem
{
    public enum OpenFileMode
    {
        CreateNew = FileMode.CreateNew,
        Create = FileMode.Create,
        Open = FileMode.Open,
        OpenOrCreate = FileMode.OpenOrCreate,
        Truncate = FileMode.Truncate,
        Append = FileMode.Append
    }
}
