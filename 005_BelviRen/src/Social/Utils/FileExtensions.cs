/*
 * Line and text helpers over IFile streams, used to read and rewrite whole files. Writes truncate
 * the file first, so each write replaces all of its content.
 */
using System.Collections.Generic;
using System.IO;
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Utils
{
	public static class FileExtensions
	{
		/// <summary>
		/// Reads line by line with StreamReader, so both "\n" and "\r\n" endings split lines, and a
		/// final newline does not add an empty line.
		/// </summary>
		public static string[] ReadAllLines(this IFile file)
		{
			var lines = new List<string>();

			using (var stream = file.Open(OpenFileMode.Open, FileAccessMode.Read))
			{
				using (var sr = new StreamReader(stream))
				{
					string line;
					while ((line = sr.ReadLine()) != null)
						lines.Add(line);
				}
			}
			return lines.ToArray();
		}

        /// <summary>
        /// Holds the file lock only for the read itself, so the returned lines can be out of date
        /// by the time the caller uses them.
        /// </summary>
        public static string[] ReadAllLines(this IFile file, IFileSystemLock fileLock)
        {
            using (fileLock.Lock(file))
            {
                return file.ReadAllLines();
            }
        }
		
		/// <summary>
		/// Every line gets a line terminator, including the last one. The lines are enumerated
		/// while the stream is open, so a lazy sequence is consumed here.
		/// </summary>
		public static void WriteAllLines(this IFile file, IEnumerable<string> lines)
		{
			using (var stream = file.Open(OpenFileMode.Truncate, FileAccessMode.Write))
			{
				using (var sw = new StreamWriter(stream))
				{
					foreach (var line in lines)
						sw.WriteLine(line);
				}
			}
		}

        /// <summary>
        /// Opens the file and closes it at once, leaving an empty file.
        /// </summary>
        public static void CreateEmpty(this IFile file)
        {
            using (file.Open(OpenFileMode.CreateNew, FileAccessMode.Write))
            {
            }
        }

        public static string ReadString(this IFile file)
        {
            using (var stream = file.Open(OpenFileMode.Open, FileAccessMode.Read))
            {
                using (var sr = new StreamReader(stream))
                {
                    return sr.ReadToEnd();
                }
            }
        }

        public static void WriteString(this IFile file, string value)
        {
            using (var stream = file.Open(OpenFileMode.Truncate, FileAccessMode.Write))
            {
                using (var sw = new StreamWriter(stream))
                {
                    sw.Write(value);
                }
            }
        }
	}
}
