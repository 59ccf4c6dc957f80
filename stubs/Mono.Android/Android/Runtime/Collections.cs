// Stands in for the Java collection wrappers of Xamarin's Mono.Android (JavaArray<T>, JavaList<T>,
// JavaDictionary<K,V>, JavaSet): a collection handed to Java becomes a peer object
// that holds it, and its handle reads the same collection back.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	/// <summary>
	/// Each collection sent out gets a new CollectionPeer whose handle is returned (zero for null);
	/// FromHandle finds that peer in PeerTable and returns its collection, else null.
	/// </summary>
	internal sealed class CollectionPeer : Java.Lang.Object
	{
		public CollectionPeer(object items)
		{
			Items = items;
		}

		public object Items { get; private set; }

		public static IntPtr ToHandle(object items)
		{
			return items == null ? IntPtr.Zero : new CollectionPeer(items).Handle;
		}

		public static T FromHandle<T>(IntPtr handle) where T : class
		{
			var peer = PeerTable.PeerOf(handle) as CollectionPeer;
			return peer == null ? null : peer.Items as T;
		}
	}

	public static class JavaArray<T>
	{
		public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return CollectionPeer.FromHandle<IList<T>>(handle);
		}

		public static IntPtr ToLocalJniHandle(IList<T> value)
		{
			return CollectionPeer.ToHandle(value);
		}
	}

	public static class JavaList<T>
	{
		public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return CollectionPeer.FromHandle<IList<T>>(handle);
		}

		public static IntPtr ToLocalJniHandle(IList<T> value)
		{
			return CollectionPeer.ToHandle(value);
		}
	}

	public static class JavaDictionary<K, V>
	{
		public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return CollectionPeer.FromHandle<IDictionary<K, V>>(handle);
		}
	}

	public static class JavaSet
	{
		public static ICollection FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return CollectionPeer.FromHandle<ICollection>(handle);
		}

		public static IntPtr ToLocalJniHandle(ICollection items)
		{
			return CollectionPeer.ToHandle(items);
		}
	}
}
