/*
 * Locks an IFile and returns an IDisposable, which suits a using block.
 */
using System;

namespace BelviRen.Social.FileSystem
{
    public interface IFileSystemLock
    {
        IDisposable Lock(IFile file);
    }
}
