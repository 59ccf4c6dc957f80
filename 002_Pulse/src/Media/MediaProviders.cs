using System;
using System.Collections.Generic;
using Pulse.Platform;

namespace Pulse.Media
{
	/// <summary>
	/// Media providers (image, resource, audio and video decoders) by interface, asked of the
	/// platform on first use and kept.
	/// </summary>
	public class MediaProviders
	{
		private readonly IPlatform _platform;
		private readonly Dictionary<Type, object> _providers = new Dictionary<Type, object>();

		public MediaProviders(IPlatform platform)
		{
			_platform = platform;
		}

		/// <summary>
		/// Null when the platform has no provider of that type.
		/// </summary>
		public T GetProvider<T>() where T : class
		{
			object provider;
			if (!_providers.TryGetValue(typeof(T), out provider))
			{
				provider = _platform.GetMediaProvider(typeof(T));
				if (provider != null)
					_providers[typeof(T)] = provider;
			}
			return (T)provider;
		}
	}
}
