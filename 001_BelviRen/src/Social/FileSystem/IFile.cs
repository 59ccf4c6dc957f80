using System;
using System.IO;

namespace BelviRen.Social.FileSystem
{
    /// <summary>
    /// Encapsulates operations over file.
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// Returns path to IFile.
        /// </summary>
        string Path { get; }
        
        /// <summary>
        /// Returns name of IFile (with extension).
        /// </summary>
        string Name { get; }
        
        /// <summary>
        /// This vale indicates whether current IFile exists on disk drive.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Size of file.
        /// </summary>
        long Size { get; }

        /// <summary>
        /// Returns time of creation
        /// </summary>
        DateTime CreationTime { get; }

        /// <summary>
        /// Opens file as stream with specified shareMode.
        /// </summary>
        Stream Open(OpenFileMode mode, FileAccessMode access, FileShareMode shareMode);

        /// <summary>
        /// Opens file as stream with FileShareMode equals to None.
        /// </summary>
        Stream Open(OpenFileMode mode, FileAccessMode access);

        /// <summary>
        /// Removes IFile form disk drvie.
        /// Nothing happens if IFile doesn't exist.
        /// </summary>
        void Delete();
    }
}
