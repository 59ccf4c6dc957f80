/*
 * Exposes a Java dagger.internal.ProvidesBinding object to managed code through JNI. Its two
 * string fields, methodName and moduleClass, are read and written through field IDs that are
 * looked up against class_ref on first use and then cached in static fields. The abstract Get is
 * wired in both directions. Managed callers reach it through an override. Java calls to get()
 * enter n_Get through the delegate that GetGetHandler builds once and then reuses.
 */
using System;
using System.Text;
using Android.Runtime;


namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='ProvidesBinding']"
	[global::Android.Runtime.Register ("dagger/internal/ProvidesBinding", DoNotGenerateAcw=true)]
	public abstract partial class ProvidesBinding : global::Dagger.Internal.Binding {
		/// <summary>
		/// Field ID of the Java methodName field. It stays zero until MethodName is first read or
		/// written, and the getter and setter share it.
		/// </summary>
		static IntPtr methodName_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='ProvidesBinding']/field[@name='methodName']"
		[Register ("methodName")]
		protected string MethodName {
			get {
				// Either accessor may run first, so each one checks the cached ID and fills it if
				// needed.
				if (methodName_jfieldId == IntPtr.Zero)
					methodName_jfieldId = JNIEnv.GetFieldID (class_ref, "methodName", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, methodName_jfieldId);
				// TransferLocalRef hands the local reference from GetObjectField to GetString,
				// which takes over that reference while it builds the managed string.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (methodName_jfieldId == IntPtr.Zero)
					methodName_jfieldId = JNIEnv.GetFieldID (class_ref, "methodName", "Ljava/lang/String;");
				// NewString makes a local reference to a Java string holding value. The Java field
				// keeps its own reference to that string once SetField stores it.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, methodName_jfieldId, native_value);
				} finally {
					// Deleting the local reference in finally releases it even when SetField
					// throws, so local references do not pile up across repeated sets.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		static IntPtr moduleClass_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='ProvidesBinding']/field[@name='moduleClass']"
		[Register ("moduleClass")]
		protected string ModuleClass {
			// Follows the same lazy-ID and local-reference pattern as MethodName, but for the Java
			// moduleClass field.
			get {
				if (moduleClass_jfieldId == IntPtr.Zero)
					moduleClass_jfieldId = JNIEnv.GetFieldID (class_ref, "moduleClass", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, moduleClass_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (moduleClass_jfieldId == IntPtr.Zero)
					moduleClass_jfieldId = JNIEnv.GetFieldID (class_ref, "moduleClass", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, moduleClass_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		internal static IntPtr java_class_handle;
		/// <summary>
		/// FindClass resolves the Java class on the first call and stores the handle in
		/// java_class_handle, and later calls reuse it. All field and method lookups in this class
		/// go through it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/ProvidesBinding", ref java_class_handle);
			}
		}
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}
		protected override Type ThresholdType {
			get { return typeof (ProvidesBinding); }
		}
		static IntPtr id_ctor_Ljava_lang_String_ZLjava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Wraps an existing Java reference, and transfer says whether the wrapper takes ownership
		/// of that reference.
		/// </summary>
		protected ProvidesBinding (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

#pragma warning disable 169
		static Delegate cb_get;
#pragma warning restore 169

		[Android.Runtime.Register ("get", "()Ljava/lang/Object;", "GetGetHandler")]
		public abstract Java.Lang.Object Get ();

#pragma warning disable 169
		/// <summary>
		/// This is the handler named in the Register attribute on Get. It creates the
		/// native-callable delegate on the first request and returns the cached cb_get after that.
		/// </summary>
		private static Delegate GetGetHandler ()
		{
			if (cb_get == null)
				cb_get = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Get);
			return cb_get;
		}

		/// <summary>
		/// Java calls to get() land here. The managed object for native__this is found without
		/// taking ownership, its Get override runs, and the result goes back to Java as a local JNI
		/// handle.
		/// </summary>
		private static IntPtr n_Get (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.ProvidesBinding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.ProvidesBinding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Get ());
		}
#pragma warning restore 169
	}
}
