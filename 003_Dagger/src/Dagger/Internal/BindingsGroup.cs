using System;
using Android.Runtime;

namespace Dagger.Internal
{
	/// <summary>
	/// Binds the Java class dagger.internal.BindingsGroup, the bindings that a module adapter
	/// contributes to in GetBindings.
	/// </summary>
	[global::Android.Runtime.Register ("dagger/internal/BindingsGroup", DoNotGenerateAcw=true)]
	public class BindingsGroup : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/BindingsGroup", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (BindingsGroup); }
		}

		protected BindingsGroup (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
