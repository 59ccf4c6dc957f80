using System;
using System.Collections.Generic;
using BelviRen.Network;

namespace BelviRen.Social.Services
{
	/// <summary>
	/// String-keyed client properties updated from a list of ClientConfigProperty. Values are read
	/// through the indexer, Get, typed Get with an optional default, or KeyExists, and
	/// PropertyChanged carries three strings.
	/// </summary>
	public interface IClientProperties
	{
		void UpdateProperties(List<ClientConfigProperty> properties);

		event Action<string, string, string> PropertyChanged;

		string this[string key] { get; }

		string Get(string key);
		T Get<T>(string key);
        T Get<T>(string key, T def);
        bool KeyExists(string key);
	}
}
