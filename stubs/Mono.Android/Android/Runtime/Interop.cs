// Stands in for the Android.Runtime interop types of Xamarin's Mono.Android: IJavaObject,
// JniHandleOwnership, the Register and Annotation attributes, JValue and JNINativeWrapper.
using System;

namespace Android.Runtime
{
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1
	}

	/// <summary>
	/// Names the Java member or type that a managed member binds; kept for the reader only.
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name)
		{
			Name = name;
		}

		public RegisterAttribute(string name, string signature, string connector)
			: this(name)
		{
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; private set; }
		public string Signature { get; private set; }
		public string Connector { get; private set; }
		public bool DoNotGenerateAcw { get; set; }
	}

	/// <summary>
	/// Names the Java annotation that a managed attribute stands for.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class AnnotationAttribute : Attribute
	{
		public AnnotationAttribute(string javaName)
		{
			JavaName = javaName;
		}

		public string JavaName { get; private set; }
	}

	/// <summary>
	/// One JNI argument: a primitive or the handle of an object, in one 64-bit slot (l).
	/// </summary>
	public struct JValue
	{
		public readonly IntPtr l;

		public JValue(bool value) { l = new IntPtr(value ? 1 : 0); }
		public JValue(IntPtr value) { l = value; }
		public JValue(IJavaObject value) { l = value == null ? IntPtr.Zero : value.Handle; }
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// The runtime wraps a Java-to-managed callback so that exceptions reach managed handlers;
		/// with no Java side here the delegate is handed back as it is.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg)
		{
			if (dlg == null)
			{
				throw new ArgumentNullException("dlg");
			}
			return dlg;
		}
	}
}
