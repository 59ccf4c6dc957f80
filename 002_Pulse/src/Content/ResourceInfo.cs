using System;
using System.Collections.Generic;

namespace Pulse.Content
{
	/// <summary>
	/// What to load: the type asked for and the resource name. A reader that builds a fresh object
	/// on each load turns caching off for its resource.
	/// </summary>
	public class ResourceInfo
	{
		public readonly Type Type;
		public readonly string Name;

		bool _cachingAllowed = true;

		public ResourceInfo(Type type, string name)
		{
			Type = type;
			Name = name;
		}

		public bool CachingAllowed
		{
			get { return _cachingAllowed; }
		}

		public void DisableCaching()
		{
			_cachingAllowed = false;
		}

		/// <summary>
		/// The same request under another name (a wrapper's path in front of it).
		/// </summary>
		public virtual ResourceInfo NewInstance(string name)
		{
			return new ResourceInfo(Type, name);
		}

		public override string ToString()
		{
			return Type.Name + ":" + Name;
		}
	}

	/// <summary>
	/// Two infos stand for the same cached resource when type and name are equal.
	/// </summary>
	public class ResourceInfoComparer : IEqualityComparer<ResourceInfo>
	{
		public bool Equals(ResourceInfo x, ResourceInfo y)
		{
			if (ReferenceEquals(x, y))
				return true;
			if (x == null || y == null)
				return false;
			return x.Type == y.Type && string.Equals(x.Name, y.Name, StringComparison.Ordinal);
		}

		public int GetHashCode(ResourceInfo obj)
		{
			return (obj.Type.GetHashCode() * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
		}
	}

	/// <summary>
	/// A TrueType glyph map request that also says whether the glyphs are premultiplied.
	/// </summary>
	public class TtfResourceInfo : ResourceInfo
	{
		public readonly bool PremultAlpha;

		public TtfResourceInfo(Type type, string name, bool premultAlpha) : base(type, name)
		{
			PremultAlpha = premultAlpha;
		}

		public override ResourceInfo NewInstance(string name)
		{
			return new TtfResourceInfo(Type, name, PremultAlpha);
		}
	}
}
