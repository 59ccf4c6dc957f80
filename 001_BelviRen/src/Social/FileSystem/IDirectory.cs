using System.Collections.Generic;

namespace BelviRen.Social.FileSystem
{
    /// <summary>
    /// Encapsulates operations over directory.
    /// </summary>
    public interface IDirectory
    {
        /// <summary>
        /// Getting a handle never checks the disk, so test Exists where it matters. Create is
        /// idempotent, and paths passed to GetFile and GetDirectory resolve against this one.
        /// </summary>
        string Path { get; }

        /// <summary>
        /// This vale indicates whether current IDirectory exists on disk drive.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Creates IDIrectory
        /// NOTE: This operation has no effect for particular IDirectory if this directory already exists.
        /// </summary>
        void Create();

        /// <summary>
        /// Deletes IDirectory
        /// </summary>
        /// <param name="recursive">Indicates whether to delete subdirectories and files.</param>
        void Delete(bool recursive);

        /// <summary>
        /// Returns IFile by specifeid path.
        /// Expected behaviour: 
        /// If IFile doesn't exist on disk this method will retunrs reference to IFile that denoted specifeid path;
        /// If IFile exists on driver but denoted isn't File (e.g. Directory) method will also returns new IFile instance that denoted specified path.
        /// Result of method doesn't depends on: 
        /// IFile exists or not;
        /// Particular IFile is direcory or not.
        /// </summary>
        /// <param name="path">Path to IFile, relative to current directory.</param>
        /// <returns>IFile instance.</returns>
        IFile GetFile(string path);

        /// <summary>
        /// Returns IDirectory by specifeid path.
        /// Expected behaviour is same as for IDirectory.GetFile().
        /// By analogy with GetFile it means: result of this method doesn't depends on: 
        /// IDirectory exists or not;
        /// Particular IDirectory is directory or not.
        /// </summary>
        /// <param name="path">Path to IDirectory, relative to current directory.</param>
        /// <returns>IDirectory instance.</returns>
        IDirectory GetDirectory(string path);

        /// <summary>
        /// Gets list of files witch are placed directly in this directory.
        /// </summary>
        /// <returns>List of files.</returns>
        IEnumerable<IFile> GetFiles();

        /// <summary>
        /// Gets list of directories witch are placed directly in this directory.
        /// </summary>
        /// <returns>List of directories.</returns>
        IEnumerable<IDirectory> GetDirectories();
    }
}
