/*
 * Named stream access plus path helpers; StreamExists lets callers check a name before OpenStream,
 * and GetEntries lists the storage's entries.
 */
using System;
using System.IO;

namespace Pulse.Storage
{
	public interface IStorage : IDisposable
	{
		Stream OpenStream(string name);

		bool StreamExists(string name);

		string GetDirectoryName(string path);

		string GetFileName(string path);

		string CombinePath(string path1, string path2);

		StorageEntry[] GetEntries();
	}
}
