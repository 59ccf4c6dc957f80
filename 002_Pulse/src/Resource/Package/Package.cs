using System;

namespace Pulse.Resource.Package
{
	/// <summary>
	/// A bundle of named resources. A content manager holds a reference on it while it reads from
	/// it (AddReference and Release).
	/// </summary>
	public abstract class Package : Disposable
	{
		/// <summary>
		/// The resource of the given type under name, or null when there is none.
		/// </summary>
		public abstract object ReadResource(Type type, string name);

		/// <summary>
		/// The names of all resources of the given type.
		/// </summary>
		public abstract string[] GetEntries(Type type);

		public T ReadResource<T>(string name)
		{
			return (T)ReadResource(typeof(T), name);
		}
	}
}
