/*
 * Stores one settings section as a file of key=value lines, guarded by a file system lock. The
 * section's own methods reread the whole file on each call, and Set and DeleteKey hold the lock
 * across read, change and rewrite. The editor instead takes the lock when created, keeps the
 * parsed pairs in memory and writes them all back on Dispose. It must be disposed to persist
 * changes and release the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Utils;

namespace BelviRen.Social.Settings
{
	public class SettingsSection : ISettingsSection
	{
		private readonly IFile _file;

		private readonly IFileSystemLock _fileSystemLock;

		/// <summary>
		/// Creates the file under the lock when it is missing, so later reads find it.
		/// </summary>
		public SettingsSection(IFile file, IFileSystemLock fileSystemLock)
		{
			using (fileSystemLock.Lock(file))
			{
				if (!file.Exists)
				{
					file.CreateEmpty();
				}
			}

			_file = file;
			_fileSystemLock = fileSystemLock;
		}
		private const string Separator = "=";

		public string Name
		{
			get { return _file.Name; }
		}

		public ISectionEditor GetEditor()
		{
			return new SectionEditor(_file, _fileSystemLock);
		}

		private class SectionEditor : ISectionEditor
		{
			private readonly IFile _file;

			private readonly IFileSystemLock _fileSystemLock;

			private readonly IDisposable _lock;

			private readonly Dictionary<string, string> _settingsDict;

			public SectionEditor(IFile file, IFileSystemLock fileSystemLock)
			{
				_file = file;
				_fileSystemLock = fileSystemLock;
				_lock = _fileSystemLock.Lock(_file);

				// Duplicate keys in the file make ToDictionary throw here, after the lock is
				// already taken, so the lock is released before rethrowing.
				try
				{
					_settingsDict = ToDictionary(file.ReadAllLines());
				}
				catch
				{
					_lock.Dispose();
					throw;
				}
			}

			public IReadOnlyList<string> ListKeys()
			{
				return _settingsDict.Keys.ToList();
			}

			public bool KeyExists(string key)
			{
				return _settingsDict.ContainsKey(key);
			}

			public T Get<T>(string key)
			{
				return Diff.ConvertString<T>(_settingsDict[key]);
			}

			public void Set<T>(string key, T value)
			{
				_settingsDict[key] = (string) Convert.ChangeType(value, typeof (string));
			}

			public string Get(string key)
			{
				return _settingsDict[key];
			}

			public void Set(string key, string value)
			{
				_settingsDict[key] = value;
			}

			public void DeleteKey(string key)
			{
				_settingsDict.Remove(key);
			}

			/// <summary>
			/// Rewrites the file from the in-memory pairs before releasing the lock, so no other
			/// locked caller can interleave with the edit.
			/// </summary>
			public void Dispose()
			{
				_file.WriteAllLines(ToLines(_settingsDict));
				_lock.Dispose();
			}
		}

		public IReadOnlyList<string> ListKeys()
		{
			return ToDictionary(_file.ReadAllLines(_fileSystemLock)).Keys.ToList();
		}

		public bool KeyExists(string key)
		{
			return ToDictionary(_file.ReadAllLines(_fileSystemLock)).ContainsKey(key);
		}

		public T Get<T>(string key)
		{
			var value = Get(key);
			return Diff.ConvertString<T>(value);
		}

		public string Get(string key)
		{
			// Throws KeyNotFoundException when the key is absent; call KeyExists first.
			return ToDictionary(_file.ReadAllLines(_fileSystemLock))[key];
		}

		public void Set<T>(string key, T value)
		{
			// Convert.ChangeType formats with the current culture, and Get<T> parses back through
			// Convert.ChangeType as well.
			var strValue = (string) Convert.ChangeType(value, typeof (string));
			Set(key, strValue);
		}

		public void Set(string key, string value)
		{
			using (_fileSystemLock.Lock(_file))
			{
				var dictionary = ToDictionary(_file.ReadAllLines());

				dictionary[key] = value;

				_file.WriteAllLines(ToLines(dictionary));
			}
		}

		public void DeleteKey(string key)
		{
			using (_fileSystemLock.Lock(_file))
			{
				var dictionary = ToDictionary(_file.ReadAllLines());

				dictionary.Remove(key);

				_file.WriteAllLines(ToLines(dictionary));
			}
		}

		/// <summary>
		/// Splits at the first '=', so "url=a=b" yields key "url" and value "a=b"; a line without
		/// '=' gives null.
		/// </summary>
		private static Tuple<string, string> SplitLine(string line)
		{
			int indexOfSep = line.IndexOf(Separator, StringComparison.Ordinal);
			if (indexOfSep == -1)
			{
				return null;
			}

			return Tuple.Create(line.Substring(0, indexOfSep), line.Substring(indexOfSep + 1));
		}

		/// <summary>
		/// Lines without a separator are dropped, so the next rewrite removes them from the file. A
		/// repeated key makes ToDictionary throw ArgumentException.
		/// </summary>
		private static Dictionary<string, string> ToDictionary(IEnumerable<string> lines)
		{
			var dictRows = lines
				.Select(SplitLine)
				.Where(t => t != null);

			return dictRows.ToDictionary(row => row.Item1, row => row.Item2);
		}

		private static IEnumerable<string> ToLines(Dictionary<string, string> dict)
		{
			return dict.Select(kv => kv.Key + Separator + kv.Value);
		}
	}
}
