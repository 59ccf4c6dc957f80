/*
 * Resolves path strings that contain registered variable tokens such as $SETTINGS into real paths,
 * and passes the result to the device file system to get directory or file objects. The
 * constructor registers $ROOT and four subfolders under the root path. RegisterVariable can add or
 * replace tokens later, and that affects every later GetDirectory and GetFile call.
 */
namespace BelviRen.Social.Services
{
    using System.Collections.Generic;
    using System.IO;

    using FileSystem;

    public class LocalFileSystem : ILocalFileSystem
    {
        private readonly IDeviceFileSystem _deviceFileSystem;
        /// <summary>
        /// Maps each token to its expanded path. Registering an existing token overwrites its path.
        /// </summary>
        private readonly Dictionary<string, string> _knownPathes = new Dictionary<string, string>();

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
            _knownPathes[var] = path;
        }

        public IDirectory GetDirectory(string pathString)
        {
            return _deviceFileSystem.GetDirectory(SubstituteVars(pathString));
        }

        public IFile GetFile(string pathString)
        {
            return _deviceFileSystem.GetFile(SubstituteVars(pathString));
        }

        /// <summary>
        /// This is plain substring replacement, so a token is expanded wherever it appears, not
        /// only at the start. For example, with root "/data", "$CACHE/img" becomes the Cache folder
        /// under "/data" followed by "/img". A string with no token passes through unchanged.
        /// </summary>
        public string SubstituteVars(string pathString)
        {
            var res = pathString;
            foreach (var name in _knownPathes.Keys)
            {
                if (res.Contains(name))
                {
                    res = res.Replace(name, _knownPathes[name]);
                }
            }

            return res;
        }
    }
}
