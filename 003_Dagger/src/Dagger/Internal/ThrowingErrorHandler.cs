/*
 * Wraps Java dagger.internal.ThrowingErrorHandler, which implements Linker.IErrorHandler. The
 * public constructor creates the Java object. HandleErrors turns a managed list of strings into a
 * Java List and calls handleErrors on the object. InterfaceConsts.Null reads the static NULL field
 * as an IErrorHandler. Every JNI field and method ID is looked up lazily against class_ref and
 * cached in a static field.
 */
using System;
using Android.Runtime;


namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='ThrowingErrorHandler']"
	[global::Android.Runtime.Register ("dagger/internal/ThrowingErrorHandler", DoNotGenerateAcw=true)]
	public sealed partial class ThrowingErrorHandler : global::Java.Lang.Object, global::Dagger.Internal.Linker.IErrorHandler {

		// This class is nested in class ThrowingErrorHandler!
		public static class InterfaceConsts {
			/// <summary>
			/// Resolved against the outer ThrowingErrorHandler's class_ref, not a separate nested
			/// Java class.
			/// </summary>
			static IntPtr NULL_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='ThrowingErrorHandler']/field[@name='NULL']"
			[Register ("NULL")]
			public static global::Dagger.Internal.Linker.IErrorHandler Null {
				get {
					if (NULL_jfieldId == IntPtr.Zero)
						NULL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NULL", "Ldagger/internal/Linker$ErrorHandler;");
					// The static field is read again on every access, and only its ID is cached.
					// TransferLocalRef lets the returned wrapper take over the local reference.
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NULL_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker.IErrorHandler> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}
		}
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/ThrowingErrorHandler", ref java_class_handle);
			}
		}
		internal ThrowingErrorHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}
		protected override Type ThresholdType {
			get { return typeof (ThrowingErrorHandler); }
		}
		static IntPtr id_ctor;
		/// <summary>
		/// The class is sealed, so GetType() always equals ThrowingErrorHandler. The Java object is
		/// therefore created through the &lt;init&gt;()V ID cached in id_ctor on class_ref.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public ThrowingErrorHandler ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (ThrowingErrorHandler)) {
					SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// SetHandle takes over the local reference from StartCreateInstance before
				// FinishCreateInstance runs the constructor on it.
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		static IntPtr id_handleErrors_Ljava_util_List_;
		[Register ("handleErrors", "(Ljava/util/List;)V", "")]
		public unsafe void HandleErrors (global::System.Collections.Generic.IList<string> p0)
		{
			if (id_handleErrors_Ljava_util_List_ == IntPtr.Zero)
				id_handleErrors_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "handleErrors", "(Ljava/util/List;)V");
			// ToLocalJniHandle gives a Java List local reference for p0. The finally block deletes
			// that reference after the call, even if handleErrors throws.
			IntPtr native_p0 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_handleErrors_Ljava_util_List_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}
	}
}
