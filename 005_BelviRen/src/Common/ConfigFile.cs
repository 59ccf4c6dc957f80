/*
 * Wraps one config file, creating it empty under the lock if it is missing, and hands out editors
 * that each take their own lock.
 */
namespace BelviRen.Common
{
	using Portable;
	using BelviRen.Social.FileSystem;
	using BelviRen.Social.Utils;

	public class ConfigFile
	{
		private readonly IFile _file;
		private readonly IFileSystemLock _fileSystemLock;
		private ICryptoManager _cryptoManager;

		public ConfigFile(IFile file, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
		{
			// The lock is released at the end of this block, before any editor exists.
			using (fileSystemLock.Lock(file))
			{
				if (!file.Exists)
				{
					file.CreateEmpty();
				}
			}

			_cryptoManager = cryptoManager;

			_file = file;
			_fileSystemLock = fileSystemLock;
		}

		public string Name
		{
			get { return _file.Name; }
		}

		public ConfigEditor GetEditor()
		{
			return new ConfigEditor(_file, _fileSystemLock, _cryptoManager);
		}	
	}
}
