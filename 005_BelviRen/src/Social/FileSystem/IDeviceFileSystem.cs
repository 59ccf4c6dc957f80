/*
 * Abstracts the file system through three interfaces. The root gives files and directories by
 * path. A directory can be created, deleted, checked for existence and enumerated. A file reports
 * its path, name, size and creation time, and opens a Stream.
 */
using System.Collections.Generic;
using System.IO;

namespace BelviRen.Social.FileSystem
{
    public interface IDeviceFileSystem
    {
        IFile GetFile(string path);

        IDirectory GetDirectory(string path);
    }

    public interface IDirectory
    {
        string Path { get; }

        bool Exists { get; }

        void Create();

        /// <summary>
        /// recursive has no default, so every caller must choose.
        /// </summary>
        void Delete(bool recursive);

        IFile GetFile(string path);

        IDirectory GetDirectory(string path);

        IEnumerable<IFile> GetFiles();

        IEnumerable<IDirectory> GetDirectories();
    }

    public interface IFile
    {
        string Path { get; }

        string Name { get; }

        bool Exists { get; }

        long Size { get; }

        System.DateTime CreationTime { get; }

        Stream Open(OpenFileMode mode, FileAccessMode access, FileShareMode shareMode);

        /// <summary>
        /// Same as the overload above but without a FileShareMode argument.
        /// </summary>
        Stream Open(OpenFileMode mode, FileAccessMode access);

        void Delete();
    }
}
