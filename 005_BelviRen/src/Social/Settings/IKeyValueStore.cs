/*
 * A string-keyed store with generic and plain-string Get and Set, plus key listing, existence
 * checks and deletion.
 */
using System.Collections.Generic;

namespace BelviRen.Social.Settings
{
    public interface IKeyValueStore
    {
        IReadOnlyList<string> ListKeys();

        bool KeyExists(string key);

        T Get<T>(string key);

        void Set<T>(string key, T value);

        string Get(string key);

        void Set(string key, string value);

        void DeleteKey(string key);
    }
}
