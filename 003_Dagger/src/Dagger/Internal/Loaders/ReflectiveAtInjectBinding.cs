/*
 * Gives C# a wrapper around Java ReflectiveAtInjectBinding objects. The only way to get one is the
 * internal constructor, which adopts an existing Java reference; no Java methods are bound here.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal.Loaders
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal.loaders']/class[@name='ReflectiveAtInjectBinding']"
	[global::Android.Runtime.Register ("dagger/internal/loaders/ReflectiveAtInjectBinding", DoNotGenerateAcw=true)]
	public sealed class ReflectiveAtInjectBinding : Binding {
		internal static IntPtr java_class_handle;
#pragma warning disable 0169
		static IntPtr id_create_Ljava_lang_Class_Z;
#pragma warning restore 0169
		
		internal ReflectiveAtInjectBinding(IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) { }
		
		/// <summary>
		/// FindClass stores the class reference in java_class_handle on the first call and returns
		/// that cached handle on later calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/loaders/ReflectiveAtInjectBinding", ref java_class_handle); 
			}
		}
		
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ReflectiveAtInjectBinding); }
		}
		
	}
}
