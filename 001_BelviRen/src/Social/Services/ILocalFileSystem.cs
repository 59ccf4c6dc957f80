/*
 * Resolves path strings to file and directory handles, and lets callers register named variables
 * that SubstituteVars works on in path strings.
 */
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Services
{
    public interface ILocalFileSystem
    {
        IFile GetFile(string pathString);

        IDirectory GetDirectory(string pathString);

        void RegisterVariable(string var, string path);

        string SubstituteVars(string pathString);
    }
}
