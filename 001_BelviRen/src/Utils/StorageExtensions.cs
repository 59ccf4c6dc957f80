/*
 * Builds a tree of content managers that mirrors a file storage, and lists a storage's entries
 * depth-first. InitStorageHierarchyWithZips turns each directory into a child manager over a
 * sub-storage and fills it by recursion. Each .zip file becomes a child manager over a ZipStorage,
 * and its contents are not walked further; other files are skipped. GetEntriesRecursively yields
 * each entry before a directory's contents and reads every level through GetEntriesSafe.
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
    /// <summary>
    /// Storage utility methods
    /// </summary>
    public static class StorageExtensions
    {
        /// <summary>
        /// Compared without regard to case, so "DATA.ZIP" also counts as an archive.
        /// </summary>
        private const string ZipExt = ".zip";

        /// <summary>
        /// Represents storage hierarchy as nested content managers
        /// Each subdirectory and ZIP file in storage corresponds to the ContentManager child
        /// </summary>
        /// <param name="storage">Storage to examine</param>
        /// <param name="parentContent">Parent content manager to fill</param>
        /// <param name="game">Game instance</param>
        public static void InitStorageHierarchyWithZips(this IFileStorage storage, IHierarchicContentManager parentContent, Game game)
        {
            foreach (StorageEntry entry in storage.GetEntries())
            {
                // Only the last path segment is used, both as the child manager's name and as the
                // name passed to the storage when opening the child.
                string name = Path.GetFileName(entry.Path);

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
            ZipArchive childArchive = storage.CreateZipArchive(name, false);
            HierarchicContentManager childContentManager = new HierarchicContentManager(name, game, new ZipStorage(childArchive, string.Empty));
            parentContent.AddChild(childContentManager);
        }

        private static void AddSubdirContent(IHierarchicContentManager parentContent, IFileStorage parentStorage, Game game, string name)
        {
            IFileStorage childStorage = parentStorage.CreateSubStorage(name);
            HierarchicContentManager childContentManager = new HierarchicContentManager(name, game, childStorage);
            // The child is filled before it is attached, so the parent receives an already
            // complete subtree.
            childStorage.InitStorageHierarchyWithZips(childContentManager, game);
            parentContent.AddChild(childContentManager);
        }

        /// <summary>
        /// Enumerates all storage entries recursively
        /// </summary>
        /// <param name="storage">Storage</param>
        /// <returns>All entries recursively</returns>
        public static IEnumerable<StorageEntry> GetEntriesRecursively(this IFileStorage storage)
        {
            StorageEntry[] topLevelEntries = storage.GetEntriesSafe();
            foreach (var entry in topLevelEntries)
            {
                yield return entry;

                if (entry.Entrytype != StorageEntry.EntryType.Directory)
                    continue;

                // Entries are produced lazily, so sub-storages are created only as the caller
                // advances the enumeration.
                var subStorage = storage.CreateSubStorage(entry.Path);

                foreach (var sub_entry in subStorage.GetEntriesRecursively())
                {
                    yield return sub_entry;
                }
            }
        }

        private static StorageEntry[] GetEntriesSafe(this IFileStorage storage)
        {
            try
            {
                return storage.GetEntries();
            }
            catch // In case of corrupt zip file
            {
            }

            // Any exception from GetEntries lands here, so that level yields no entries and the
            // walk goes on with its siblings.
            return new StorageEntry[0];
        }
    }
}
