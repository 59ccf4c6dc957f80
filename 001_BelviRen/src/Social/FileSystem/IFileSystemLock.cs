/*
 * Takes a lock on an IFile and hands it back as an IDisposable, suited to a using block.
 */
using System;

namespace BelviRen.Social.FileSystem
{
    public interface IFileSystemLock
    {
        IDisposable Lock(IFile file);
    }
}
