using System;
using Android.Runtime;

namespace Dagger
{
	/// <summary>
	/// Binds the Java enum dagger.Provides.Type, the kind of binding that IProvides.Type returns.
	/// </summary>
	[Register ("dagger/Provides$Type", DoNotGenerateAcw=true)]
	public sealed class ProvidesType : global::Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/Provides$Type", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (ProvidesType); }
		}

		internal ProvidesType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
