/*
 * Wraps Java dagger.internal.StaticInjection, an abstract type with attach(Linker) and inject().
 * Managed subclasses supply Attach and Inject. When Java calls those methods, the handler
 * delegates named in the Register attributes send the call into n_Attach_Ldagger_internal_Linker_
 * or n_Inject. Each of those finds the managed object for the Java reference and runs its
 * override. The public constructor creates the Java-side object that those calls start from.
 */
using System;
using Android.Runtime;


namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='StaticInjection']"
	[global::Android.Runtime.Register ("dagger/internal/StaticInjection", DoNotGenerateAcw=true)]
	public abstract class StaticInjection : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/StaticInjection", ref java_class_handle);
			}
		}
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}
		protected override Type ThresholdType {
			get { return typeof (StaticInjection); }
		}
		static IntPtr id_ctor;
		protected StaticInjection (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Since StaticInjection is abstract, any instance built here belongs to a subclass. Its
		/// Java object is therefore created for GetType(), the runtime subclass, with a ()V
		/// constructor.
		/// </summary>
		[Register (".ctor", "()V", "")]
		public StaticInjection ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already set, the constructor returns without creating another Java
			// object.
			if (Handle != IntPtr.Zero)
				return;

			try {
				if (GetType () != typeof (StaticInjection)) {
					// StartCreateInstance allocates the Java object and SetHandle takes over its
					// local reference. FinishCreateInstance then runs the ()V constructor on that
					// object.
					SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

#pragma warning disable 169
		static Delegate cb_attach_Ldagger_internal_Linker_;
#pragma warning restore 169

		[Android.Runtime.Register ("attach", "(Ldagger/internal/Linker;)V", "GetAttach_Ldagger_internal_Linker_Handler")]
		public abstract void Attach (global::Dagger.Internal.Linker p0);

#pragma warning disable 169
		/// <summary>
		/// Builds the attach delegate on the first request and returns the same cached delegate on
		/// every later request.
		/// </summary>
		private static Delegate GetAttach_Ldagger_internal_Linker_Handler ()
		{
			if (cb_attach_Ldagger_internal_Linker_ == null)
				cb_attach_Ldagger_internal_Linker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Attach_Ldagger_internal_Linker_);
			return cb_attach_Ldagger_internal_Linker_;
		}

		/// <summary>
		/// Java owns both incoming references, so the this-object and the Linker argument are
		/// wrapped with DoNotTransfer before the managed Attach override runs.
		/// </summary>
		private static void n_Attach_Ldagger_internal_Linker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Dagger.Internal.StaticInjection __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.StaticInjection> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Dagger.Internal.Linker p0 = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Attach (p0);
		}
#pragma warning restore 169

#pragma warning disable 169
		static Delegate cb_inject;
#pragma warning restore 169

		[Android.Runtime.Register ("inject", "()V", "GetInjectHandler")]
		public abstract void Inject ();

#pragma warning disable 169
		/// <summary>
		/// Works the same way as the attach handler: one delegate is created for n_Inject and then
		/// cached in cb_inject.
		/// </summary>
		private static Delegate GetInjectHandler ()
		{
			if (cb_inject == null)
				cb_inject = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Inject);
			return cb_inject;
		}

		private static void n_Inject (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.StaticInjection __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.StaticInjection> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Inject ();
		}
#pragma warning restore 169
	}
}
