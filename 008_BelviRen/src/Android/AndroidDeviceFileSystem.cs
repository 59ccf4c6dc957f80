/*
 * Hands out a new FileImpl or DirectoryImpl wrapper for each requested path; the device file
 * system keeps no state of its own.
 */
using BelviRen.Social.FileSystem;

namespace BelviRen.Android
{
  public class AndroidDeviceFileSystem : IDeviceFileSystem
  {
    public IFile GetFile( string path )
    {
      return new FileImpl( path );
    }

    public IDirectory GetDirectory( string path )
    {
      return new DirectoryImpl( path );
    }
  }
}
