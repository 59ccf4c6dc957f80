using System;
using System.Collections.Generic;
using Pulse.Platform;

namespace Pulse.Media
{
	/// <summary>
	/// Media providers (image, resource, font, audio and video decoders) by interface, asked of
	/// the platform on first use and kept; where the platform has none, the engine's default
	/// provider of that type.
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
		/// Null when neither the platform nor the engine has a provider of that type.
		/// </summary>
		public T GetProvider<T>() where T : class
		{
			object provider;
			if (!_providers.TryGetValue(typeof(T), out provider))
			{
				provider = _platform.GetMediaProvider(typeof(T)) ?? GetDefaultProvider(typeof(T));
				if (provider != null)
					_providers[typeof(T)] = provider;
			}
			return (T)provider;
		}

		private static object GetDefaultProvider(Type type)
		{
			if (type == typeof(IResourceProvider))
				return new DefaultResourceProvider();
			if (type == typeof(IFontProvider))
				return new DefaultFontProvider();
			if (type == typeof(IAudioDecoderProvider) || type == typeof(IVideoDecoderProvider))
				return new DefaultDecoderProvider();
			return null;
		}
	}
}
