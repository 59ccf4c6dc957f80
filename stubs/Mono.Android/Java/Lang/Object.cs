// Stands in for Java.Lang.Object of Xamarin's Mono.Android: the managed peer of a Java object.
// There is no Java VM here: a handle is a number that this process hands out, and the peer table
// maps each live handle back to its managed object.
using System;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject, IDisposable
	{
		private IntPtr _handle;

		/// <summary>
		/// A Java object made from managed code gets a handle of its own.
		/// </summary>
		public Object()
		{
			SetHandle(PeerTable.NewHandle(), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Wraps a Java object that already exists; IntPtr.Zero leaves the peer without one, to be set later.
		/// </summary>
		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			if (handle != IntPtr.Zero)
			{
				SetHandle(handle, transfer);
			}
		}

		public IntPtr Handle
		{
			get { return _handle; }
		}

		protected virtual IntPtr ThresholdClass
		{
			get { return JNIEnv.FindClass("java/lang/Object"); }
		}

		protected virtual Type ThresholdType
		{
			get { return typeof(Object); }
		}

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			PeerTable.Move(this, _handle, value);
			_handle = value;
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return GetObject<T>(handle, transfer);
		}

		/// <summary>
		/// Returns the peer that owns the handle; a handle with no peer yet gets one of type T (or of
		/// its Invoker, for an abstract type or an interface), as the runtime does for Java objects.
		/// </summary>
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			if (handle == IntPtr.Zero)
			{
				return null;
			}
			var peer = PeerTable.PeerOf(handle);
			if (peer != null)
			{
				return peer as T;
			}
			var type = typeof(T);
			if (type.IsAbstract || type.IsInterface)
			{
				type = type.Assembly.GetType(type.FullName + "Invoker");
				if (type == null)
				{
					return null;
				}
			}
			var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
			return ctor == null ? null : (T)ctor.Invoke(new object[] { handle, transfer });
		}

		public void Dispose()
		{
			Dispose(true);
			SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
