/*
 * Loads a named config of type T by deserializing a user-saved copy from the config store and a
 * read-only copy from bundled content, then fills gaps in the saved copy from the read-only one.
 * The read-only file is searched under the device language's "configs" folder, then under
 * English's, then at the content root, and the first stream found wins. Merge works field by field
 * through reflection: only null fields, and value-type fields left at their default in the saved
 * copy, take the read-only value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Pulse.Content;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Common
{
    public class ConfigProvider
    {
        private readonly IConfigStore _store;
        private readonly IContentManager _contentManager;
        private readonly IJsonSerializer _serializer;
        private readonly List<string> _configsLocations = new List<string>();

        public ConfigProvider(IJsonSerializer serializer, IConfigStore store, IContentManager contentManager, IDeviceInfoProvider deviceInfoProvider)
        {
            _serializer = serializer;
            _store = store;
            _contentManager = contentManager;
            _configsLocations.Add(Path.Combine(deviceInfoProvider.Language, "configs"));
            _configsLocations.Add(Path.Combine(EnumEx.GetDescription(Language.English), "configs"));
            _configsLocations.Add("");
        }

        public T Get<T>(string name)
        {
            T o = default(T);
            T loadedConfig = default(T);

            //try to load saved config from store
            var loadedRes = _store.Load(name);
            if (loadedRes != null)
            {
                try
                {
                    // A saved config that fails to deserialize is dropped silently, leaving
                    // loadedConfig at default so the read-only config is returned unmerged.
                    loadedConfig = Load<T>(loadedRes.Config);
                }
                catch (Exception)
                {
                }
            }


            //load the readonly config from the content storage
            if (o == null)
            {
                // If no location holds the file, GetConfigStream returns null and the StreamReader
                // constructor throws ArgumentNullException.
                using (var configStream = GetConfigStream(name))
                {
                    var sr = new StreamReader(configStream);
                    var data = sr.ReadToEnd();
                    o = Load<T>(data);
                }
            }
                

            //merge loaded config with the readonly config
            if (loadedConfig != null)
            {
                // Merge changes loadedConfig in place; a saved Points of 0 with a read-only Points
                // of 5 comes back as 5, while a saved non-null array is kept whole rather than
                // combined.
                Merge(loadedConfig, o);
                return loadedConfig;
            }

            return o;
        }

        private Stream GetConfigStream(string name)
        {
            foreach (var configsLocation in _configsLocations)
            {
                Stream configStream = _contentManager.OpenStream(Path.Combine(configsLocation, name));
                if (configStream != null)
                    return configStream;
            }
            return null;
        }

        private void Merge<T>(T target, T source)
        {
            Type type = typeof(T);
            // GetRuntimeFields includes non-public fields, so private backing fields are merged as
            // well.
            foreach (var fieldInfo in type.GetRuntimeFields())
            {
                if (fieldInfo != null)
                {
                    var targetValue = fieldInfo.GetValue(target);
                    var sourceValue = fieldInfo.GetValue(source);

                    // Null fields take the source value; value-type fields are compared against a
                    // fresh default instance, so a saved false or 0 counts as unset and is
                    // overwritten whenever the read-only value differs from its default.
                    if (targetValue == null)
                    {
                        fieldInfo.SetValue(target, sourceValue);
                        continue;
                    }

                    //if serialized value is default and source is not then replce it 
                    if (targetValue.GetType().GetTypeInfo().IsValueType
                        && targetValue.Equals(Activator.CreateInstance(targetValue.GetType()))
                        && !sourceValue.Equals(Activator.CreateInstance(sourceValue.GetType())))
                    {
                        fieldInfo.SetValue(target, sourceValue);
                        continue;
                    }
                }

            }
        }

        private T Load<T>(string data)
        {
            var res = _serializer.Deserialize<T>(data);
            return res;
        }
    }
}
