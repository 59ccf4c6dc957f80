namespace BelviRen.Social.FileSystem
{
    /// <summary>
    /// Takes full paths, whereas IDirectory resolves paths relative to itself. Both return handles
    /// whether or not anything exists at the path.
    /// </summary>
    public interface IDeviceFileSystem
    {
        /// <summary>
        /// Returns IFile by specified path.
        /// Result of method doesn't depends on: 
        /// IFile exists or not.
        /// </summary>
        /// <param name="path">Full path to IFile.</param>
        /// <returns>IFile instance.</returns>
        IFile GetFile(string path);

        /// <summary>
        /// Returns IDirectory by specified path.
        /// Result of method doesn't depends on: 
        /// IFile exists or not;
        /// Particular IFile is direcory or not.
        /// </summary>
        /// <param name="path">Full path to IDirectory.</param>
        /// <returns>IDirectory instance.</returns>
        IDirectory GetDirectory(string path);
    }
}
