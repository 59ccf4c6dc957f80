// Stands in for the Android.Runtime interop types of Xamarin's Mono.Android: IJavaObject,
// JniHandleOwnership, the Register attribute, JValue and JNINativeWrapper.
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
		TransferLocalRef = 1,
		TransferGlobalRef = 2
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
	/// One JNI argument: a primitive or the handle of an object, in one 64-bit slot.
	/// </summary>
	public struct JValue
	{
		private readonly long _value;

		public JValue(bool value) { _value = value ? 1 : 0; }
		public JValue(int value) { _value = value; }
		public JValue(long value) { _value = value; }
		public JValue(IntPtr value) { _value = (long)value; }
		public JValue(IJavaObject value) { _value = value == null ? 0 : (long)value.Handle; }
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
