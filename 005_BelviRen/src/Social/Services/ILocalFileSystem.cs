/*
 * RegisterVariable pairs a variable name with a path. SubstituteVars and the two getters all take
 * path strings.
 */
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Services
{
    public interface ILocalFileSystem
    {
        void RegisterVariable(string var, string path);

        IDirectory GetDirectory(string pathString);

        IFile GetFile(string pathString);

        string SubstituteVars(string pathString);
    }
}
