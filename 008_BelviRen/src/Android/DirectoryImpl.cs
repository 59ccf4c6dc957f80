/*
 * Wraps a directory path for the shared file-system interface and forwards each call to
 * System.IO.Directory. The path is stored as given and only checked when a method runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BelviRen.Dev;
using BelviRen.Social.FileSystem;

namespace BelviRen.Android
{
  public class DirectoryImpl : IDirectory
  {
    public DirectoryImpl( string path )
    {
      Path = path;
    }

    public string Path { get; private set; }
    public bool Exists { get { return Directory.Exists( Path ); } }

    public void Create()
    {
      Directory.CreateDirectory( Path );
    }

    public void Delete( bool recursive )
    {
      Directory.Delete( Path, recursive );
    }

    public IFile GetFile( string path )
    {
      // If path is rooted, Path.Combine returns it unchanged, so the child is not placed under
      // this directory.
      return new FileImpl( System.IO.Path.Combine( Path, path ) );
    }

    public IDirectory GetDirectory( string path )
    {
      return new DirectoryImpl( System.IO.Path.Combine( Path, path ) );
    }

    public IEnumerable<IFile> GetFiles()
    {
      // A missing directory yields an empty array instead of the DirectoryNotFoundException
      // EnumerateFiles would throw; otherwise the enumeration is lazy and each FileImpl is built
      // as the caller iterates.
      if ( Exists == false )
      {
        return new IFile[0];
      }

      return Directory.EnumerateFiles( Path ).Select( f => new FileImpl( f ) );
    }

    public IEnumerable<IDirectory> GetDirectories()
    {
      if ( Exists == false )
      {
        return new IDirectory[0];
      }

      return Directory.EnumerateDirectories( Path ).Select( d => new DirectoryImpl( d ) );
    }
  }
}
