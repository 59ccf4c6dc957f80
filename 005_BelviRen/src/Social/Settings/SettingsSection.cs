/*
 * Stores one settings section as a text file of key=value lines. Each call reads the whole file
 * into a dictionary, and each change writes it all back. Reads and single writes take the file
 * lock around one read or one read-modify-write. The nested editor instead holds the lock from its
 * creation until Dispose and works on an in-memory copy that it writes back only when disposed, so
 * an editor must be disposed to save its changes and free the lock.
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
        /// <summary>
        /// Creates an empty file under the lock when none exists, so later reads always find a
        /// file.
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

        private readonly IFile _file;
        private readonly IFileSystemLock _fileSystemLock;

        public string Name
        {
            get { return _file.Name; }
        }

        public ISectionEditor GetEditor()
        {
            return new SectionEditor(_file, _fileSystemLock);
        }

        public IReadOnlyList<string> ListKeys()
        {
            var lines = _file.ReadAllLines(_fileSystemLock);

            var dictionary = ToDictionary(lines);

            return dictionary.Keys.ToList();
        }

        public bool KeyExists(string key)
        {
            var lines = _file.ReadAllLines(_fileSystemLock);

            var dictionary = ToDictionary(lines);

            return dictionary.ContainsKey(key);
        }

        public T Get<T>(string key)
        {
            var val = Get(key);

            return Diff.ConvertString<T>(val);
        }

        /// <summary>
        /// Throws KeyNotFoundException when the key is absent. GetSafe in SettingsExtensions
        /// returns a default value instead.
        /// </summary>
        public string Get(string key)
        {
            var lines = _file.ReadAllLines(_fileSystemLock);

            return ToDictionary(lines)[key];
        }

        public void Set<T>(string key, T value)
        {
            var val = (string)Convert.ChangeType(value, typeof(string));

            Set(key, val);
        }

        /// <summary>
        /// The lock spans the read, the change and the write. The inner read uses the overload that
        /// takes no lock, because the lock is already held here.
        /// </summary>
        public void Set(string key, string value)
        {
            using (_fileSystemLock.Lock(_file))
            {
                var lines = _file.ReadAllLines();

                var dictionary = ToDictionary(lines);

                dictionary[key] = value;

                _file.WriteAllLines(ToLines(dictionary));
            }
        }

        public void DeleteKey(string key)
        {
            using (_fileSystemLock.Lock(_file))
            {
                var lines = _file.ReadAllLines();

                var dictionary = ToDictionary(lines);

                dictionary.Remove(key);

                _file.WriteAllLines(ToLines(dictionary));
            }
        }

        /// <summary>
        /// Splits at the first '=' only, so "a=b=c" gives key "a" and value "b=c", and keys cannot
        /// contain '='. A line with no '=' yields null.
        /// </summary>
        private static Tuple<string, string> SplitLine(string line)
        {
            var separatorIndex = line.IndexOf(Separator, StringComparison.Ordinal);
            if (separatorIndex == -1) return null;

            return Tuple.Create(line.Substring(0, separatorIndex), line.Substring(separatorIndex + 1));
        }

        /// <summary>
        /// Lines without '=' are dropped, so they disappear at the next write. Two lines with the
        /// same key make ToDictionary throw ArgumentException.
        /// </summary>
        private static Dictionary<String, String> ToDictionary(IEnumerable<string> lines)
        {
            var pairs = lines.Select(SplitLine).Where(t => t != null);

            var dict = pairs.ToDictionary(row => row.Item1, row => row.Item2);

            return dict;
        }

        private static IEnumerable<string> ToLines(Dictionary<string, string> dict)
        {
            return dict.Select(kv => kv.Key + Separator + kv.Value);
        }

        private class SectionEditor : ISectionEditor
        {
            private readonly IFile _file;
            private readonly IFileSystemLock _fileSystemLock;
            private readonly IDisposable _lock;
            private readonly Dictionary<string, string> _settingsDict;

            /// <summary>
            /// The lock is taken before reading and released again if the read fails, because
            /// Dispose never runs for an object whose constructor failed.
            /// </summary>
            public SectionEditor(IFile file, IFileSystemLock fileSystemLock)
            {
                _file = file;
                _fileSystemLock = fileSystemLock;

                _lock = _fileSystemLock.Lock(_file);

                try
                {
                    _settingsDict = ToDictionary(_file.ReadAllLines());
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
                _settingsDict[key] = (string)Convert.ChangeType(value, typeof(string));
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
            /// Writes the whole dictionary back even when nothing changed, then frees the lock
            /// taken in the constructor.
            /// </summary>
            public void Dispose()
            {
                _file.WriteAllLines(ToLines(_settingsDict));

                _lock.Dispose();
            }
        }
    }
}
