/*
 * Gives the abstract Binding a concrete type for wrapping Java objects, and calls on it take the
 * virtual path because ThresholdType equals its own type.
 */
using System;
using Android.Runtime;


namespace Dagger.Internal {
	[global::Android.Runtime.Register ("dagger/internal/Binding", DoNotGenerateAcw=true)]
	internal class BindingInvoker : Dagger.Internal.Binding {
		public BindingInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (BindingInvoker); }
		}
	}
}
