/*
 * Resolves path strings that contain "$NAME" variables into concrete paths and passes them on to
 * the device file system. The constructor registers $ROOT and four subfolders under it.
 * GetDirectory and GetFile run their input through SubstituteVars before delegating.
 */
using System.Collections.Generic;
using System.IO;
using BelviRen.Social.FileSystem;

namespace BelviRen.Social.Services
{
    public class LocalFileSystem : ILocalFileSystem
    {
        private readonly Dictionary<string, string> _knownPathes = new Dictionary<string, string>();
        private readonly IDeviceFileSystem _deviceFileSystem;

        public LocalFileSystem(IDeviceFileSystem deviceFileSystem, string rootPath)
        {
            _deviceFileSystem = deviceFileSystem;
            RegisterVariable("$ROOT", rootPath);
            RegisterVariable("$SETTINGS", Path.Combine(rootPath, "Settings"));
            RegisterVariable("$ICONS", Path.Combine(rootPath, "Icons"));
            RegisterVariable("$CACHE", Path.Combine(rootPath, "Cache"));
            RegisterVariable("$LOGS", Path.Combine(rootPath, "Logs"));
        }

        public void RegisterVariable(string var, string path)
        {
            // Registering an existing name again overwrites its path, so later lookups use the new
            // value.
            _knownPathes[var] = path;
        }


        public IDirectory GetDirectory(string pathString)
        {
            var path = SubstituteVars(pathString);
            return _deviceFileSystem.GetDirectory(path);
        }

        public IFile GetFile(string pathString)
        {
            var path = SubstituteVars(pathString);
            return _deviceFileSystem.GetFile(path);
        }

        /// <summary>
        /// Plain string replacement over every registered name: with root "/data",
        /// "$SETTINGS/a.json" becomes "/data/Settings/a.json". Text with no registered name comes
        /// back unchanged.
        /// </summary>
        public string SubstituteVars(string pathString)
        {
            var answer = pathString;
            foreach (var variable in _knownPathes.Keys)
            {
                if (answer.Contains(variable))
                {
                    answer = answer.Replace(variable, _knownPathes[variable]);
                }
            }

            return answer;
        }
    }
}
