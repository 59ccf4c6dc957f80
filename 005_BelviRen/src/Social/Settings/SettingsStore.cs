/*
 * Maps settings sections to files in one directory, one file per section, named after the section.
 * Each section object is built over its file and creates the file when it is missing, so asking
 * for a section creates its file as a side effect.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Settings
{
    public class SettingsStore : ISettingsStore
    {
        private readonly IDirectory _directory;
        private readonly IFileSystemLock _fileSystemLock;

        public SettingsStore(IDirectory directory, IFileSystemLock fileSystemLock)
        {
            _directory = directory;
            _fileSystemLock = fileSystemLock;
        }

        public ISettingsSection GetSection(string name)
        {
            return new SettingsSection(_directory.GetFile(name), _fileSystemLock);
        }

        /// <summary>
        /// The result is lazy: each enumeration makes new section objects for the files present at
        /// that time.
        /// </summary>
        public IEnumerable<ISettingsSection> GetSections()
        {
            return _directory.GetFiles().Select(f => new SettingsSection(f, _fileSystemLock));
        }

        public bool SectionExists(string name)
        {
            var file = _directory.GetFile(name);

            return file.Exists;
        }

        /// <summary>
        /// The directory is created before the section is built, because the section's constructor
        /// creates its file inside that directory.
        /// </summary>
        public ISettingsSection AddSection(string name)
        {
            if (SectionExists(name))
            {
                throw new InvalidOperationException("Attempt to create existing section");
            }

            var file = _directory.GetFile(name);

            if (!_directory.Exists)
            {
                _directory.Create();
            }

            return new SettingsSection(file, _fileSystemLock);
        }

        public void RemoveSection(string name)
        {
            if (!SectionExists(name))
            {
                throw new InvalidOperationException("Attempt to remove non-existing section");
            }

            var file = _directory.GetFile(name);

            file.Delete();
        }

        /// <summary>
        /// Unlike RemoveSection, this method ignores a missing section without throwing.
        /// </summary>
        public void RemoveSectionSafe(string name)
        {
            var file = _directory.GetFile(name);
            if (file.Exists)
            {
                file.Delete();
            }
        }

        /// <summary>
        /// Deletes the directory together with all section files, then recreates it empty, so the
        /// store still has a directory afterwards.
        /// </summary>
        public void Clear()
        {
            if (_directory.Exists)
            {
                _directory.Delete(true);
            }

            _directory.Create();
        }
    }
}
