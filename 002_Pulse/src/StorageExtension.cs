/*
 * Opens a named file from storage and wraps it as a zip archive.
 */
namespace Pulse
{
    using System.IO;
    using Pulse.Storage;
    using Pulse.Zip;

    public static class StorageExtension
    {
        /// <summary>
        /// Returns null when storage is null or OpenStream returns null. Otherwise the opened
        /// stream goes to the archive, together with caseSensitive.
        /// </summary>
        public static ZipArchive CreateZipArchive(this IStorage storage, string zipName, bool caseSensitive = false)
        {
            ZipArchive archive = null;

            if (storage != null)
            {
                Stream fstream = storage.OpenStream(zipName);

                if (fstream != null)
                {
                    archive = new ZipArchive(fstream, caseSensitive, false);
                }
            }

            return archive;
        }
    }
}
