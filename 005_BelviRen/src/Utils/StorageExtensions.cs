/*
 * Builds content manager trees from file storage. Each directory becomes a child manager filled by
 * recursion, and each .zip file becomes a child manager that reads from the archive. Child Ids are
 * the entry file names, so a path made of these names, such as GetByPath takes, reaches them.
 * GetEntriesRecursively lists a storage depth first and swallows listing errors for each
 * directory.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Pulse;
using Pulse.Content;
using Pulse.Storage;
using Pulse.Zip;

namespace BelviRen.Utils
{
    public static class StorageExtensions
    {
        #region Fields

        private const string ZipExt = ".zip";

        #endregion Fields

        #region Methods

        /// <summary>
        /// Returns null when storage is null or when it yields no stream for zipName.
        /// </summary>
        public static ZipArchive CreateZipArchive(
            this IStorage storage,
            string zipName,
            bool caseSensitive = false)
        {
            ZipArchive archive = null;
            if (storage != null)
            {
                Stream stream = storage.OpenStream(zipName);
                if (stream != null)
                {
                    archive = new ZipArchive(stream, caseSensitive, false);
                }
            }

            return archive;
        }

        /// <summary>
        /// Entries that are neither directories nor .zip files (compared case-insensitively) are
        /// ignored. Errors from listing the entries here reach the caller.
        /// </summary>
        public static void InitStorageHierarchyWithZips(this IFileStorage storage, IHierarchicContentManager parentContent, Game game)
        {
            foreach (var entry in storage.GetEntries())
            {
                var name = Path.GetFileName(entry.Path);
                if (entry.Entrytype == StorageEntry.EntryType.Directory)
                {
                    AddSubdirContent(parentContent, storage, game, name);
                }
                else if (string.Equals(Path.GetExtension(name), ZipExt, StringComparison.OrdinalIgnoreCase))
                {
                    AddZipContent(parentContent, storage, game, name);
                }
            }
        }

        private static void AddZipContent(IHierarchicContentManager parentContent, IFileStorage storage, Game game, string name)
        {
            var archive = storage.CreateZipArchive(name);
            var content = new HierarchicContentManager(name, game, new ZipStorage(archive, string.Empty));
            parentContent.AddChild(content);
        }

        /// <summary>
        /// The subtree is filled before it is attached, so the parent only ever gains a complete
        /// child.
        /// </summary>
        private static void AddSubdirContent(IHierarchicContentManager parentContent, IFileStorage parentStorage, Game game, string name)
        {
            var subStorage = parentStorage.CreateSubStorage(name);
            var content = new HierarchicContentManager(name, game, subStorage);
            subStorage.InitStorageHierarchyWithZips(content, game);
            parentContent.AddChild(content);
        }

        /// <summary>
        /// The result is lazy and pre-order: a directory is yielded before its contents, and
        /// directories are read only as the caller enumerates.
        /// </summary>
        public static IEnumerable<StorageEntry> GetEntriesRecursively(this IFileStorage storage)
        {
            foreach (var entry in GetEntriesSafe(storage))
            {
                yield return entry;

                if (entry.Entrytype == StorageEntry.EntryType.Directory)
                {
                    foreach (var innerEntry in storage.CreateSubStorage(entry.Path).GetEntriesRecursively())
                    {
                        yield return innerEntry;
                    }
                }
            }
        }

        /// <summary>
        /// Any failure to list a directory gives an empty array, so one unreadable directory drops
        /// only its own entries.
        /// </summary>
        static StorageEntry[] GetEntriesSafe(this IFileStorage storage)
        {
            try
            {
                return storage.GetEntries();
            }
            catch
            {
            }

            return new StorageEntry[] { };
        }

        #endregion Methods
    }
}
