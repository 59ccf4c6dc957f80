/*
 * Implements the device file system interfaces over System.IO with thin wrappers around paths.
 * Each object holds only a path and queries the disk on every call, so Exists, Size and listings
 * reflect the disk at the moment of the call. Child files and directories are built by combining a
 * directory's path with a relative name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviRen.Social.FileSystem;

namespace BelviRen.Android.Common
{
    public class AndroidDeviceFileSystem : IDeviceFileSystem
    {
        public IFile GetFile(string path)
        {
            return new FileImpl(path);
        }

        public IDirectory GetDirectory(string path)
        {
            return new DirectoryImpl(path);
        }
    }

    public class DirectoryImpl : IDirectory
    {
        public DirectoryImpl(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
        public bool Exists
        {
            get { return Directory.Exists(Path); }
        }
        public void Create()
        {
            Directory.CreateDirectory(Path);
        }

        public void Delete(bool recursive)
        {
            Directory.Delete(Path, recursive);
        }


        public IFile GetFile(string path)
        {
            return new FileImpl(System.IO.Path.Combine(Path, path));
        }

        public IDirectory GetDirectory(string path)
        {
            return new DirectoryImpl(System.IO.Path.Combine(Path, path));
        }

        public IEnumerable<IFile> GetFiles()
        {
            // A missing directory gives an empty sequence instead of the exception that
            // Directory.EnumerateFiles would throw.
            return Exists ? Directory.EnumerateFiles(Path).Select(f => new FileImpl(f)) : Enumerable.Empty<IFile>();
        }

        public IEnumerable<IDirectory> GetDirectories()
        {
            return Exists ?  Directory.EnumerateDirectories(Path).Select(d => new DirectoryImpl(d)) : Enumerable.Empty<IDirectory>();
        }
    }

    public class FileImpl : IFile
    {
        public FileImpl(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public string Name
        {
            get { return System.IO.Path.GetFileName(Path); }
        }

        public bool Exists
        {
            get { return File.Exists(Path); }
        }

        public long Size
        {
            // Reads the length from disk on each call. FileInfo.Length throws when the file does
            // not exist.
            get { return new FileInfo(Path).Length; }
        }

        public System.DateTime CreationTime
        {
            get { return new FileInfo(Path).CreationTime; }
        }

        public System.IO.Stream Open(OpenFileMode mode, FileAccessMode access)
        {
            return Open(mode, access, FileShareMode.None);
        }

        public System.IO.Stream Open(OpenFileMode mode, FileAccessMode access, FileShareMode shareMode)
        {
            // Append, Create and CreateNew are the modes that trigger creation of a missing parent
            // directory.
            var forWrite = mode == OpenFileMode.Append
                                 || mode == OpenFileMode.Create
                                 || mode == OpenFileMode.CreateNew;

            // For a new file opened in one of those modes, missing parent directories are created
            // first. For example, opening a/b/c.txt with Create creates a/b.
            if (!Exists && forWrite)
            {
                var directory = System.IO.Path.GetDirectoryName(Path);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
            }

            // The casts map the custom mode, access and share enums by numeric value onto
            // FileMode, FileAccess and FileShare, so their values must line up.
            return File.Open(Path, (FileMode)mode, (FileAccess)access, (FileShare)shareMode);
        }

        public void Delete()
        {
            // Deleting a file that does not exist does nothing.
            if (Exists)
            {
                File.Delete(Path);
            }
        }
    }
}
