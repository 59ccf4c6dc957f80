// Stands in for the java.lang types of Xamarin's Mono.Android that the project names: String,
// Class, ClassLoader, Throwable and its exceptions, and java.lang.annotation.Annotation.
using System;
using Android.Runtime;

namespace Java.Lang
{
	[Register("java/lang/String")]
	public sealed class String : Object
	{
		private readonly string _value;

		/// <summary>
		/// The text stays a managed string under a handle this process numbers, where Mono.Android
		/// makes a java.lang.String in the Java VM; ToString hands back that same string, null
		/// included.
		/// </summary>
		public String(string value)
		{
			_value = value;
		}

		public override string ToString()
		{
			return _value;
		}
	}

	[Register("java/lang/Class")]
	public sealed class Class : Object
	{
		public Class(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}
	}

	[Register("java/lang/ClassLoader")]
	public class ClassLoader : Object
	{
		protected ClassLoader(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}
	}

	/// <summary>
	/// A Java exception is a managed exception too, so that it can be thrown and caught.
	/// </summary>
	[Register("java/lang/Throwable")]
	public class Throwable : System.Exception, IJavaObject
	{
		private IntPtr _handle;

		public Throwable(string message)
			: base(message)
		{
			SetHandle(PeerTable.NewHandle(), JniHandleOwnership.TransferLocalRef);
		}

		public Throwable(IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle(handle, transfer);
		}

		public IntPtr Handle
		{
			get { return _handle; }
		}

		protected virtual IntPtr ThresholdClass
		{
			get { return JNIEnv.FindClass("java/lang/Throwable"); }
		}

		protected virtual Type ThresholdType
		{
			get { return typeof(Throwable); }
		}

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			PeerTable.Move(this, _handle, value);
			_handle = value;
		}

		public void Dispose()
		{
			Dispose(true);
			SetHandle(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
		}

		protected virtual void Dispose(bool disposing)
		{
		}
	}

	[Register("java/lang/Exception")]
	public class Exception : Throwable
	{
		public Exception(string message)
			: base(message)
		{
		}

		public Exception(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}
	}

	[Register("java/lang/RuntimeException")]
	public class RuntimeException : Exception
	{
		public RuntimeException(string message)
			: base(message)
		{
		}

		public RuntimeException(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}
	}
}

namespace Java.Lang.Annotation
{
	[Register("java/lang/annotation/Annotation")]
	public interface IAnnotation : IJavaObject
	{
	}
}
