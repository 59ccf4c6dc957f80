/*
 * Wraps Java instances of the abstract ModuleAdapter for C#, and names this concrete type as its
 * threshold so that calls to overridable members dispatch virtually into Java.
 */
using System;
using Android.Runtime;

namespace Dagger.Internal {

	[global::Android.Runtime.Register ("dagger/internal/ModuleAdapter", DoNotGenerateAcw=true)]
	internal partial class ModuleAdapterInvoker : ModuleAdapter {

		public ModuleAdapterInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override global::System.Type ThresholdType {
			get { return typeof (ModuleAdapterInvoker); }
		}

	}
}
