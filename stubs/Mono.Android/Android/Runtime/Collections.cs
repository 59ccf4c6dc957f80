// Stands in for the Java collection wrappers of Xamarin's Mono.Android (JavaArray<T>,
// JavaCollection, JavaSet): a Java array or collection is a peer object holding its items, so a
// collection handed to Java by handle is read back whole.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Android.Runtime
{
	[Register("java/lang/Object[]")]
	public sealed class JavaArray<T> : Java.Lang.Object, IList<T>
	{
		private readonly List<T> _items;

		private JavaArray(IEnumerable<T> items)
		{
			_items = new List<T>(items);
		}

		public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return PeerTable.PeerOf(handle) as IList<T>;
		}

		public static IntPtr ToLocalJniHandle(IList<T> value)
		{
			if (value == null)
			{
				return IntPtr.Zero;
			}
			return (value as JavaArray<T> ?? new JavaArray<T>(value)).Handle;
		}

		public T this[int index]
		{
			get { return _items[index]; }
			set { _items[index] = value; }
		}

		public int Count
		{
			get { return _items.Count; }
		}

		/// <summary>
		/// A Java array has a fixed length: items can be replaced, not added or removed.
		/// </summary>
		public bool IsReadOnly
		{
			get { return false; }
		}

		public void Add(T item) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		public void Insert(int index, T item) { throw new NotSupportedException(); }
		public bool Remove(T item) { throw new NotSupportedException(); }
		public void RemoveAt(int index) { throw new NotSupportedException(); }
		public bool Contains(T item) { return _items.Contains(item); }
		public void CopyTo(T[] array, int arrayIndex) { _items.CopyTo(array, arrayIndex); }
		public int IndexOf(T item) { return _items.IndexOf(item); }
		public IEnumerator<T> GetEnumerator() { return _items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return _items.GetEnumerator(); }
	}

	[Register("java/util/Collection")]
	public class JavaCollection : Java.Lang.Object, ICollection
	{
		private readonly ArrayList _items;

		internal JavaCollection(ICollection items)
		{
			_items = new ArrayList(items);
		}

		public static IntPtr ToLocalJniHandle(ICollection items)
		{
			if (items == null)
			{
				return IntPtr.Zero;
			}
			return (items as JavaCollection ?? new JavaCollection(items)).Handle;
		}

		public int Count
		{
			get { return _items.Count; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return _items; }
		}

		public void CopyTo(Array array, int index)
		{
			_items.CopyTo(array, index);
		}

		public IEnumerator GetEnumerator()
		{
			return _items.GetEnumerator();
		}
	}

	public static class JavaSet
	{
		/// <summary>
		/// The collection behind the handle; null for a handle that holds none.
		/// </summary>
		public static ICollection FromJniHandle(IntPtr handle, JniHandleOwnership transfer)
		{
			return PeerTable.PeerOf(handle) as ICollection;
		}
	}
}
