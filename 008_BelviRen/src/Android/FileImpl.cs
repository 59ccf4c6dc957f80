/*
 * Wraps a file path with System.IO calls to check, size, open and delete it. Open first creates a
 * missing parent directory when the mode can create the file.
 */
using System;
using System.IO;
using System.Security.Cryptography;

using BelviRen.Social.FileSystem;

namespace BelviRen.Android
{
	public class FileImpl : IFile
	{
		public FileImpl(string path)
		{
			Path = path;
		}

		public string Path { get; private set; }

		public string Name
		{
			get { return global::System.IO.Path.GetFileName(Path); }
		}

		public bool Exists
		{
			get { return File.Exists(Path); }
		}

		public long Size
		{
			get { return new FileInfo(Path).Length; }
		}

		public DateTime CreationTime
		{
			get { return new FileInfo(Path).CreationTime; }
		}

		public Stream Open(OpenFileMode mode, FileAccessMode access)
		{
			// By default the file is opened with no sharing.
			return Open(mode, access, FileShareMode.None);
		}

		public Stream Open(OpenFileMode mode, FileAccessMode access, FileShareMode shareMode)
		{
			// For these creating modes, a missing parent directory is made before File.Open runs.
			var needDirectory = mode == OpenFileMode.Create || mode == OpenFileMode.CreateNew || mode == OpenFileMode.OpenOrCreate;

			if (!Exists)
			{
				if (needDirectory)
				{
					var path = global::System.IO.Path.GetDirectoryName(Path);
					if (!Directory.Exists(path))
					{
						Directory.CreateDirectory(path);
					}
				}
			}

			return global::System.IO.File.Open(Path, mode, access, shareMode);
		}

		public void Delete()
		{
			// Deleting a file that does not exist does nothing.
			if(Exists)
			{
				File.Delete(Path);
			}
		}
	}
}
