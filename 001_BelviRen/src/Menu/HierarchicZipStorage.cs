/*
 * Serves files read-only from an ordered list of zip archives. OpenStream looks in the archives in
 * the order they were added and returns the first match, so an earlier archive shadows a later
 * one. Entries that cannot seek are copied into memory. Paths are resolved under a root directory
 * that is normalised to end in "/". Listing, existence checks and substorages throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Pulse.Storage;
using Pulse.Zip;

namespace BelviRen.Menu
{
	public class HierarchicZipStorage : IFileStorage
	{
		List<ZipArchive> _zipArchives = new List<ZipArchive>();

		public HierarchicZipStorage(string rootDir)
		{
			// "data" becomes "data/", "data/" is kept as it is, and null or empty is kept as it
			// is.
			RootDirectory = string.IsNullOrEmpty(rootDir) || rootDir.EndsWith("/") ? rootDir : rootDir + "/";
		}

		public void Add(ZipArchive zipArchive)
		{
			// Null archives are skipped, so the search loop sees only added archives.
			if (zipArchive != null)
			{
				_zipArchives.Add(zipArchive);
			}
		}

		public IFileStorage CreateSubStorage(string directory)
		{
			throw new NotSupportedException();
		}

		public string RootDirectory
		{
			get;
			set;
		}

		public string CombinePath(string path1, string path2)
		{
			return Path.Combine(path1, path2);
		}

		public string GetDirectoryName(string path)
		{
			// For "ui/icon.png" the result is "ui/". A path with no directory returns null or
			// empty without a slash.
			var directory = System.IO.Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(directory))
			{
				return directory + "/";
			}
			else
			{
				return directory;
			}
		}

		public StorageEntry[] GetEntries()
		{
			throw new NotSupportedException();
		}

		public string GetFileName(string path)
		{
			throw new NotSupportedException();
		}

		public Stream OpenStream(string name)
		{
			Stream stream = null;
			foreach (var archive in _zipArchives)
			{
				if (archive != null && name != null)
				{
					// The name is resolved under RootDirectory when one is set.
					stream = archive.OpenStream(RootDirectory != null ? Path.Combine(RootDirectory, name) : name);
					if (stream != null && !stream.CanSeek)
					{
						// internal stream of zip archives is non-seekable, 
						// so create an in-memory seekable stream and copy to it instead
						var ms = new MemoryStream();
						stream.CopyTo(ms);
						ms.Seek(0, SeekOrigin.Begin);
						stream.Dispose();
						stream = ms;
					}

					// The first archive holding the name wins. The result is null if no archive
					// has the name, or if the name is null.
					if (stream != null)
					{
						break;
					}
				}
			}
			return stream;
		}

		public bool StreamExists(string name)
		{
			throw new NotSupportedException();
		}

		public void Dispose()
		{
			// The storage owns the added archives and disposes each of them.
			foreach (var zipArchive in _zipArchives)
			{
				zipArchive.Dispose();
			}
			_zipArchives = null;
		}
	}
}
