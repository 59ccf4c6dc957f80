/*
 * A concrete ProvidesBinding whose Get calls the Java get() method through JNI. This lets a Java
 * object of that type be used wherever managed code expects a ProvidesBinding.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal {
	[global::Android.Runtime.Register ("dagger/internal/ProvidesBinding", DoNotGenerateAcw=true)]
	class ProvidesBindingInvoker : ProvidesBinding {
		static IntPtr id_get;
		public ProvidesBindingInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override Type ThresholdType {
			get { return typeof (ProvidesBindingInvoker); }
		}


		[Register ("get", "()Ljava/lang/Object;", "GetGetHandler")]
		public unsafe override global::Java.Lang.Object Get ()
		{
			// The method ID comes from ProvidesBinding.class_ref and is cached in id_get after the
			// first call.
			if (id_get == IntPtr.Zero)
				id_get = JNIEnv.GetMethodID (ProvidesBinding.class_ref, "get", "()Ljava/lang/Object;");
			try {
				// TransferLocalRef lets the returned wrapper take over the local reference that
				// CallObjectMethod produced.
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_get), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
		
	}
}
