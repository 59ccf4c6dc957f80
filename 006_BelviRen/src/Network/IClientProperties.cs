/*
 * Gives read access to client properties by string key, either as raw strings or typed, with an
 * optional default. UpdateProperties replaces them in bulk, and two events report the changes.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Network
{
	public interface IClientProperties
	{
		string this[string key] { get; }

		string Get(string key);
		T Get<T>(string key);
		T Get<T>(string key, T def);

		bool KeyExists(string key);
	    void UpdateProperties(List<ClientConfigProperty> properties);

        event Action<string, string, string> PropertyChanged;
        event Action PropertiesUpdated;
	}
}
