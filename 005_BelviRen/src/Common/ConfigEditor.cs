/*
 * Holds a file lock for its whole lifetime, reading the raw text when it is created and writing it
 * back on Dispose. Data runs text through EncryptDecrypt with the same fixed key in both
 * directions.
 */
namespace BelviRen.Common
{
	using System;
	using Portable;
	using BelviRen.Social.FileSystem;
	using BelviRen.Social.Utils;

	public class ConfigEditor : IDisposable
	{

		private readonly IFile _file;
		private readonly IDisposable _lock;
		private string _data;
		private ICryptoManager _cryptoManager;

		public ConfigEditor(IFile file, IFileSystemLock fileSystemLock, ICryptoManager cryptoManager)
		{
			_file = file;
			_lock = fileSystemLock.Lock(_file);
			_data = _file.ReadString();
			_cryptoManager = cryptoManager;
		}

		public string Data
		{
			get
			{
				var result = _cryptoManager.EncryptDecrypt(_data, "CONFIG_KEY_PLACEHOLDER");
				return result;
			}
			set
			{
				var result = _cryptoManager.EncryptDecrypt(value, "CONFIG_KEY_PLACEHOLDER");
				_data = result;
			}
		}

	

		public void Dispose()
		{
			// Writes even when Data was never set, and only then releases the lock.
			_file.WriteString(_data);
			_lock.Dispose();
		}
	}
}
