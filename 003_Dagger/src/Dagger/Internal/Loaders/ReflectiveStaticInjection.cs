/*
 * Forwards Attach and Inject from C# to the Java ReflectiveStaticInjection object behind Handle.
 * Each method resolves its JNI method ID on first use, keeps it in a static field, and then calls
 * the Java method on the wrapped instance. The Register attributes give no managed callback, so
 * Java-side dispatch chooses which implementation runs.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal.Loaders
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal.loaders']/class[@name='ReflectiveStaticInjection']"
	[global::Android.Runtime.Register ("dagger/internal/loaders/ReflectiveStaticInjection", DoNotGenerateAcw=true)]
	public sealed class ReflectiveStaticInjection : StaticInjection {
		
		internal static IntPtr java_class_handle;
#pragma warning disable 0169
		static IntPtr id_attach_Ldagger_internal_Linker_;
		static IntPtr id_create_Ljava_lang_Class_;
#pragma warning restore 0169
		static IntPtr id_inject;
		
		internal ReflectiveStaticInjection(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
		
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/loaders/ReflectiveStaticInjection", ref java_class_handle); 
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ReflectiveStaticInjection); }
		}

		[Register ("attach", "(Ldagger/internal/Linker;)V", "")]
		public override unsafe void Attach (global::Dagger.Internal.Linker p0)
		{
			// A zero ID means the method has not been looked up yet, so the lookup happens once
			// and later calls reuse the ID.
			if (id_attach_Ldagger_internal_Linker_ == IntPtr.Zero)
				id_attach_Ldagger_internal_Linker_ = JNIEnv.GetMethodID (class_ref, "attach", "(Ldagger/internal/Linker;)V");
			try {
				// The single argument is held in stack memory that exists only for the duration of
				// this JNI call.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);
				JNIEnv.CallVoidMethod  (Handle, id_attach_Ldagger_internal_Linker_, __args);
			} finally {
				// Keeps the managed Linker wrapper reachable until the Java call returns, so its
				// Java reference cannot be released partway through the call.
				global::System.GC.KeepAlive (p0);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal.loaders']/class[@name='ReflectiveStaticInjection']/method[@name='inject' and count(parameter)=0]"
		[Register ("inject", "()V", "")]
		public override unsafe void Inject ()
		{
			if (id_inject == IntPtr.Zero)
				id_inject = JNIEnv.GetMethodID (class_ref, "inject", "()V");
			try {
				JNIEnv.CallVoidMethod  (Handle, id_inject);
			} finally {
			}
		}
		
	}
}
