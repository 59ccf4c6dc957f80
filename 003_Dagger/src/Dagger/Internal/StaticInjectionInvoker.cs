/*
 * A concrete StaticInjection whose Attach and Inject forward to the Java attach and inject methods
 * through JNI. Both method IDs are looked up against StaticInjection.class_ref on first use and
 * kept in static fields. This gives a managed handle onto a Java object of this type without a
 * managed subclass.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal {
	[global::Android.Runtime.Register ("dagger/internal/StaticInjection", DoNotGenerateAcw=true)]
	partial class StaticInjectionInvoker : StaticInjection {
		static IntPtr id_attach_Ldagger_internal_Linker_;
		[Register ("attach", "(Ldagger/internal/Linker;)V", "GetAttach_Ldagger_internal_Linker_Handler")]
		public unsafe override void Attach (global::Dagger.Internal.Linker p0)
		{
			if (id_attach_Ldagger_internal_Linker_ == IntPtr.Zero)
				id_attach_Ldagger_internal_Linker_ = JNIEnv.GetMethodID (StaticInjection.class_ref, "attach", "(Ldagger/internal/Linker;)V");
			// JNI takes arguments as a JValue array. The single Linker argument is placed in a
			// one-element array on the stack, built from p0.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod (Handle, id_attach_Ldagger_internal_Linker_, __args);
		}
		
		static IntPtr id_inject;
		public StaticInjectionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override Type ThresholdType {
			get { return typeof (StaticInjectionInvoker); }
		}


		[Register ("inject", "()V", "GetInjectHandler")]
		public unsafe override void Inject ()
		{
			// inject() has no arguments and returns nothing, so only the cached method ID and the
			// object handle are passed.
			if (id_inject == IntPtr.Zero)
				id_inject = JNIEnv.GetMethodID (StaticInjection.class_ref, "inject", "()V");
			try {
				JNIEnv.CallVoidMethod  (Handle, id_inject);
			} finally {
			}
		}
		
	}
}
