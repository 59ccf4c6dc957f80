/*
 * Provides line and text helpers over IFile, built on StreamReader and StreamWriter. The overload
 * taking IFileSystemLock holds that lock only for the read, while callers that already hold it use
 * the plain overload. Writers open with Truncate, so existing content is replaced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Utils
{
	public static class FileExtensions
	{
		public static String[] ReadAllLines(this IFile file)
		{
			var rows = new List<string>();
			using (var stream = file.Open(OpenFileMode.Open, FileAccessMode.Read))
			{
				using (var reader = new StreamReader(stream))
				{
					var line = reader.ReadLine();
					// ReadLine returns null only at the end of the stream, so an empty file yields
					// an empty array.
					while (line != null)
					{
						rows.Add(line);

						line = reader.ReadLine();
					}
				}
			}

			return rows.ToArray();
		}

		public static String[] ReadAllLines(this IFile file, IFileSystemLock fileLock)
		{
			string[] lines;
			using (fileLock.Lock(file))
			{
				lines = file.ReadAllLines();
			}

			return lines;
		}

		public static void WriteAllLines(this IFile file, IEnumerable<String> lines)
		{
			// The lines sequence is enumerated while the file is open, so a lazy sequence is
			// computed during the write.
			using (var stream = file.Open(OpenFileMode.Truncate, FileAccessMode.Write))
			{
				using (var writer = new StreamWriter(stream))
				{
					foreach (var line in lines)
					{
						writer.WriteLine(line);
					}
				}
			}
		}

		/// <summary>
		/// Opens with CreateNew and closes at once, leaving a zero-length file.
		/// </summary>
		public static void CreateEmpty(this IFile file)
		{
			using (file.Open(OpenFileMode.CreateNew, FileAccessMode.Write))
			{}
		}

		public static String ReadString(this IFile file)
		{
			using (var stream = file.Open(OpenFileMode.Open, FileAccessMode.Read))
			{
				using (var reader = new StreamReader(stream))
				{
					return reader.ReadToEnd();
				}
			}
		}

		public static void WriteString(this IFile file, String value)
		{
			using (var stream = file.Open(OpenFileMode.Truncate, FileAccessMode.Write))
			{
				using (var writer = new StreamWriter(stream))
				{
					writer.Write(value);
				}
			}
		}
	}
}
