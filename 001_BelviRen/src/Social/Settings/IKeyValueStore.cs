/*
 * Key-value store contract with key listing, existence checks and deletion. Get and set come both
 * as generic typed overloads and as plain string overloads.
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
