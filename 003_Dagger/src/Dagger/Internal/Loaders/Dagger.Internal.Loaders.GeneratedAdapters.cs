/*
 * Exposes the Java class dagger/internal/loaders/GeneratedAdapters to C# as a sealed wrapper that
 * holds its three name-suffix constants.
 */
using System;
using Android.Runtime;


namespace Dagger.Internal.Loaders {
	[global::Android.Runtime.Register ("dagger/internal/loaders/GeneratedAdapters", DoNotGenerateAcw=true)]
	public sealed class GeneratedAdapters : Java.Lang.Object {
		/// <summary>
		/// These are C# constants, so callers compile the values in rather than reading them from
		/// Java at run time.
		/// </summary>
		[Register ("INJECT_ADAPTER_SUFFIX")]
		public const string InjectAdapterSuffix = "$$InjectAdapter";
		[Register ("MODULE_ADAPTER_SUFFIX")]
		public const string ModuleAdapterSuffix = "$$ModuleAdapter";
		[Register ("STATIC_INJECTION_SUFFIX")]
		public const string StaticInjectionSuffix = "$$StaticInjection";
		internal static IntPtr java_class_handle;
		/// <summary>
		/// The internal constructor only wraps an existing Java reference, so no new Java object is
		/// created from C#.
		/// </summary>
		internal GeneratedAdapters (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/loaders/GeneratedAdapters", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (GeneratedAdapters); }
		}
	}
}
