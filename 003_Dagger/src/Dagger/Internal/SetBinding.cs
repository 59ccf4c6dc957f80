/*
 * A sealed managed wrapper for Java dagger.internal.SetBinding. Instances come only from an
 * existing Java reference, through the internal constructor. The only operation exposed is Size,
 * which calls the Java size() method on that object through JNI.
 */
using System;
using Android.Runtime;


namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='SetBinding']"
	[global::Android.Runtime.Register ("dagger/internal/SetBinding", DoNotGenerateAcw=true)]
	public sealed partial class SetBinding : global::Dagger.Internal.Binding {
		internal static IntPtr java_class_handle;
		/// <summary>
		/// FindClass resolves dagger/internal/SetBinding once, caches it in java_class_handle, and
		/// Size looks up its method ID against it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/SetBinding", ref java_class_handle);
			}
		}
		internal SetBinding (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}
		protected override Type ThresholdType {
			get { return typeof (SetBinding); }
		}
		static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_Object_;
		static IntPtr id_ctor_Ldagger_internal_SetBinding_;
		static IntPtr id_add_Ldagger_internal_BindingsGroup_Ljava_lang_String_Ldagger_internal_Binding_;
		static IntPtr id_injectMembers_Ljava_util_Set_;
		static IntPtr id_size;
		[Register ("size", "()I", "")]
		public unsafe int Size ()
		{
			// The size() method ID is looked up on the first call and kept in id_size. The int
			// that Java returns is passed back unchanged.
			if (id_size == IntPtr.Zero)
				id_size = JNIEnv.GetMethodID (class_ref, "size", "()I");
			try {
				return JNIEnv.CallIntMethod  (Handle, id_size);
			} finally {
			}
		}

	}
}
