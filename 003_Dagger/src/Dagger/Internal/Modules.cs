/*
 * Makes the Java dagger/internal/Modules class usable from C# only as a wrapper around existing
 * Java references, with no Java methods bound. class_ref resolves the class once and caches it in
 * java_class_handle.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='Modules']"
	[global::Android.Runtime.Register ("dagger/internal/Modules", DoNotGenerateAcw=true)]
	public sealed class Modules : Java.Lang.Object {
		
		internal static IntPtr java_class_handle;
#pragma warning disable 0169
		static IntPtr id_loadModules_Ldagger_internal_Loader_arrayLjava_lang_Object_;
#pragma warning restore 0169
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/Modules", ref java_class_handle); 
			}
		}
		
		/// <summary>
		/// Because this constructor is internal, code outside the assembly can only receive
		/// instances and cannot create them.
		/// </summary>
		internal Modules (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
		
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Modules); }
		}
		
	}
}
