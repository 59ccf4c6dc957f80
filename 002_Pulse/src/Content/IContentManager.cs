/*
 * Disposable loader that works with paths, opens streams, and loads resources by name, by Type or
 * by ResourceInfo, with a parameterless UnLoad.
 */
using System;
using System.IO;

namespace Pulse.Content
{
    public interface IContentManager : IDisposable
    {
        string GetDirectoryName(string path);
        string GetFileName(string path);
        string CombinePath(string path1, string path2);
        Stream OpenStream(string name);
        /// <summary>
        /// The generic overloads limit T to reference types, like the non-generic forms that return
        /// object.
        /// </summary>
        T Load<T>(string name) where T : class;
        object Load(Type type, string name);
        T Load<T>(ResourceInfo resourceInfo) where T : class;
        object Load(ResourceInfo resourceInfo);
        void UnLoad();
    }
}
