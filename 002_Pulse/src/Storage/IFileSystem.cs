/*
 * Provides the asset storage, special folder paths and new asset storages created by path.
 */
using System;

namespace Pulse.Storage
{
	public interface IFileSystem : IDisposable
	{
		IFileStorage AssetStorage { get; }

		string GetFolderPath(SpecialFolder folder);

		IFileStorage CreateAssetStorage(string path);
	}
}
