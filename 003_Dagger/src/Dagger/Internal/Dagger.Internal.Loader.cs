/*
 * Lets C# code call and subclass the Java class dagger/internal/Loader through JNI. For calls from
 * C# into Java, Instantiate and LoadClass look up and cache a method ID, turn string arguments
 * into local JNI references, call the Java method and wrap the returned reference. For calls from
 * Java into C#, each Get…Handler method creates and caches a delegate to an n_ method. That n_
 * method finds the managed Loader for the native this pointer, converts the arguments, calls the
 * managed member and hands back a new local reference. LoaderInvoker stands in for a Java Loader
 * seen from C#, and forwards the three abstract methods straight to Java. Method IDs and delegates
 * live in static fields, so each is computed once and then shared by all instances.
 */
using System;
using System.Text;
using Android.Runtime;


namespace Dagger.Internal {
	[global::Android.Runtime.Register ("dagger/internal/Loader", DoNotGenerateAcw=true)]
	public abstract partial class Loader : Java.Lang.Object {
		/// <summary>
		/// Cached Java class reference; FindClass in class_ref fills it through the ref argument on
		/// first use, and it stays zero until then.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Method ID of the Java no-argument constructor, looked up only on the path that
		/// constructs the Loader class itself.
		/// </summary>
		static IntPtr id_ctor;
		/// <summary>
		/// Delegate fields stay null until their handler method first runs, and the same delegate
		/// is returned on every later call.
		/// </summary>
		static Delegate cb_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z;
		static Delegate cb_getModuleAdapter_Ljava_lang_Class_;
		static Delegate cb_getStaticInjection_Ljava_lang_Class_;
		static Delegate cb_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_;
		/// <summary>
		/// Method ID of Java instantiate, resolved on the first call to Instantiate and reused
		/// afterwards.
		/// </summary>
		static IntPtr id_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_;
		static Delegate cb_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_;
		static IntPtr id_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_;
		static Func<System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr, bool, System.IntPtr> atInjectBindingCallback;
		static Func<System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr> moduleAdapterCallback;
		static Func<System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr> staticInjectionCallback;
		static Func<System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr> instantiateCallback;
		static Func<System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr, System.IntPtr> loadClassCallback;
		
		/// <summary>
		/// The attribute ties this member to the Java method name, its JNI signature and the
		/// handler method that supplies the native callback, so Java calls reach managed overrides
		/// through n_GetAtInjectBinding.
		/// </summary>
		[Register ("getAtInjectBinding", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/ClassLoader;Z)Ldagger/internal/Binding;", "GetGetAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_ZHandler")]
		public abstract Dagger.Internal.Binding GetAtInjectBinding (string p0, string p1, Java.Lang.ClassLoader p2, bool p3);

		[Register ("getModuleAdapter", "(Ljava/lang/Class;)Ldagger/internal/ModuleAdapter;", "GetGetModuleAdapter_Ljava_lang_Class_Handler")]
		public abstract Dagger.Internal.ModuleAdapter GetModuleAdapter (Java.Lang.Class p0);

		[Register ("getStaticInjection", "(Ljava/lang/Class;)Ldagger/internal/StaticInjection;", "GetGetStaticInjection_Ljava_lang_Class_Handler")]
		public abstract Dagger.Internal.StaticInjection GetStaticInjection (Java.Lang.Class p0);

		/// <summary>
		/// Wraps an existing Java reference; transfer decides whether this wrapper takes over that
		/// reference or only borrows it.
		/// </summary>
		protected Loader (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// This constructor must be called by the most-derived type. The derived type should 
		// pass (JniHandleOwnership.DoNotTransfer) to this constructor if it wants to manage
		// the Handle lifetime.
		[Register (".ctor", "()V", "")]
		public Loader ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the Java object exists, so creating another would
			// leave two Java objects for one wrapper.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// For a managed subclass, the Java object is created from the subclass type so
				// that Java sees the subclass, and FinishCreateInstance then runs its no-argument
				// constructor.
				if (GetType () != typeof (Loader)) {
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]),
							JniHandleOwnership.TransferLocalRef);
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
					return;
				}

				// Otherwise Loader's own no-argument constructor is used, and its method ID is
				// looked up only once.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
			} finally {
			}
		}

		/// <summary>
		/// Each access calls FindClass, which reuses java_class_handle once it has been set.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/Loader", ref java_class_handle);
			}
		}

		/// <summary>
		/// Instantiate and LoadClass compare GetType() with ThresholdType, and use ThresholdClass
		/// for the nonvirtual call when the two differ.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Loader); }
		}

		/// <summary>
		/// Returns the callback that Java's getAtInjectBinding is bound to; the delegate is made by
		/// JNINativeWrapper.CreateDelegate on the first request and cached.
		/// </summary>
		static Delegate GetGetAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_ZHandler ()
		{
			if (cb_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z == null)
				cb_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, bool, IntPtr>) n_GetAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z);
			return cb_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z;
		}

		/// <summary>
		/// Runs when Java calls getAtInjectBinding. It wraps the native this and arguments without
		/// taking ownership (DoNotTransfer), calls the managed GetAtInjectBinding and returns its
		/// result as a new local reference for the Java caller.
		/// </summary>
		static IntPtr n_GetAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, bool p3)
		{
			global::Dagger.Internal.Loader __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Loader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.ClassLoader p2 = global::Java.Lang.Object.GetObject<global::Java.Lang.ClassLoader> (native_p2, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetAtInjectBinding (p0, p1, p2, p3));
			return __ret;
		}

		/// <summary>
		/// Same caching pattern as the getAtInjectBinding handler, for getModuleAdapter.
		/// </summary>
		static Delegate GetGetModuleAdapter_Ljava_lang_Class_Handler ()
		{
			if (cb_getModuleAdapter_Ljava_lang_Class_ == null)
				cb_getModuleAdapter_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetModuleAdapter_Ljava_lang_Class_);
			return cb_getModuleAdapter_Ljava_lang_Class_;
		}

		/// <summary>
		/// Java entry point for getModuleAdapter. The Class argument is borrowed, not owned, and
		/// the managed result goes back as a local reference.
		/// </summary>
		static IntPtr n_GetModuleAdapter_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Dagger.Internal.Loader __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Loader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Class p0 = global::Java.Lang.Object.GetObject<Java.Lang.Class> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetModuleAdapter (p0));
			return __ret;
		}

		/// <summary>
		/// Same caching pattern, for getStaticInjection.
		/// </summary>
		static Delegate GetGetStaticInjection_Ljava_lang_Class_Handler ()
		{
			if (cb_getStaticInjection_Ljava_lang_Class_ == null)
				cb_getStaticInjection_Ljava_lang_Class_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetStaticInjection_Ljava_lang_Class_);
			return cb_getStaticInjection_Ljava_lang_Class_;
		}

		/// <summary>
		/// Java entry point for getStaticInjection, marshalled the same way as getModuleAdapter.
		/// </summary>
		static IntPtr n_GetStaticInjection_Ljava_lang_Class_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Dagger.Internal.Loader __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Loader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Class p0 = global::Java.Lang.Object.GetObject<Java.Lang.Class> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetStaticInjection (p0));
			return __ret;
		}

		/// <summary>
		/// Calls Java instantiate. p0 becomes a new local string reference, which is deleted in the
		/// finally block whether or not the call throws.
		/// </summary>
		[Register ("instantiate", "(Ljava/lang/String;Ljava/lang/ClassLoader;)Ljava/lang/Object;", "GetInstantiate_Ljava_lang_String_Ljava_lang_ClassLoader_Handler")]
		protected virtual unsafe global::Java.Lang.Object Instantiate (string p0, global::Java.Lang.ClassLoader p1)
		{
			if (id_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_ == IntPtr.Zero)
				id_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_ = JNIEnv.GetMethodID (class_ref, "instantiate", "(Ljava/lang/String;Ljava/lang/ClassLoader;)Ljava/lang/Object;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				// When the runtime type is exactly ThresholdType, a normal virtual call is made.
				// For a managed subclass, a nonvirtual call runs the Java class's own
				// implementation; a virtual call would dispatch back into the managed override,
				// and a base call from that override would recurse.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod (Handle, id_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_, __args), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "instantiate", "(Ljava/lang/String;Ljava/lang/ClassLoader;)Ljava/lang/Object;"), __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				// The JValue holds only the raw handle, so the string reference must stay alive
				// until the call returns and is released only then.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Same pattern as Instantiate. Note that the argument order is ClassLoader first, then
		/// class name.
		/// </summary>
		[Register ("loadClass", "(Ljava/lang/ClassLoader;Ljava/lang/String;)Ljava/lang/Class;", "GetLoadClass_Ljava_lang_ClassLoader_Ljava_lang_String_Handler")]
		protected virtual unsafe global::Java.Lang.Class LoadClass (global::Java.Lang.ClassLoader p0, string p1)
		{
			if (id_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_ == IntPtr.Zero)
				id_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "loadClass", "(Ljava/lang/ClassLoader;Ljava/lang/String;)Ljava/lang/Class;");
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (JNIEnv.CallObjectMethod (Handle, id_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "loadClass", "(Ljava/lang/ClassLoader;Ljava/lang/String;)Ljava/lang/Class;"), __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// Caches and returns the callback bound to Java instantiate.
		/// </summary>
		static Delegate GetInstantiate_Ljava_lang_String_Ljava_lang_ClassLoader_Handler ()
		{
			if (cb_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_ == null)
				cb_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_Instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_);
			return cb_instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_;
		}

		/// <summary>
		/// Java entry point for instantiate. It converts the name and loader, calls the managed
		/// Instantiate (possibly an override) and returns a local reference.
		/// </summary>
		static IntPtr n_Instantiate_Ljava_lang_String_Ljava_lang_ClassLoader_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Dagger.Internal.Loader __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Loader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.ClassLoader p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.ClassLoader> (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Instantiate (p0, p1));
			return __ret;
		}

		/// <summary>
		/// Caches and returns the callback bound to Java loadClass.
		/// </summary>
		static Delegate GetLoadClass_Ljava_lang_ClassLoader_Ljava_lang_String_Handler ()
		{
			if (cb_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_ == null)
				cb_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_LoadClass_Ljava_lang_ClassLoader_Ljava_lang_String_);
			return cb_loadClass_Ljava_lang_ClassLoader_Ljava_lang_String_;
		}

		/// <summary>
		/// Java entry point for loadClass. Arguments are converted in Java's order, loader then
		/// name.
		/// </summary>
		static IntPtr n_LoadClass_Ljava_lang_ClassLoader_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Dagger.Internal.Loader __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Loader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.ClassLoader p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.ClassLoader> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.LoadClass (p0, p1));
			return __ret;
		}

	}
	
	[global::Android.Runtime.Register ("dagger/internal/Loader", DoNotGenerateAcw=true)]
	internal partial class LoaderInvoker : Dagger.Internal.Loader {
		/// <summary>
		/// Method IDs for the three abstract Java methods, each resolved on its first call.
		/// </summary>
		static IntPtr id_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z;
		static IntPtr id_getModuleAdapter_Ljava_lang_Class_;
		static IntPtr id_getStaticInjection_Ljava_lang_Class_;

		/// <summary>
		/// Used to wrap a Java Loader that already exists, for example one returned from a Java
		/// call, since the abstract Loader cannot be instantiated in C#.
		/// </summary>
		public LoaderInvoker (IntPtr handle, JniHandleOwnership transfer)
			: base (handle, transfer)
		{
		}

		/// <summary>
		/// Because ThresholdType is LoaderInvoker, Instantiate and LoadClass take the virtual-call
		/// branch for invoker instances, so Java dispatches to the real object's implementation.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof (LoaderInvoker); }
		}

		/// <summary>
		/// Forwards to the Java object's getAtInjectBinding by a virtual call. Both string
		/// arguments are created as local references and freed in finally after the call.
		/// </summary>
		[Register ("getAtInjectBinding", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/ClassLoader;Z)Ldagger/internal/Binding;", "GetGetAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_ZHandler")]
		public override unsafe Dagger.Internal.Binding GetAtInjectBinding (string p0, string p1, Java.Lang.ClassLoader p2, bool p3)
		{
			if (id_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z == IntPtr.Zero)
				id_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z = JNIEnv.GetMethodID (class_ref, "getAtInjectBinding", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/ClassLoader;Z)Ldagger/internal/Binding;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [4];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				__args [3] = new JValue (p3);
				return global::Java.Lang.Object.GetObject<Dagger.Internal.Binding> (JNIEnv.CallObjectMethod (Handle, id_getAtInjectBinding_Ljava_lang_String_Ljava_lang_String_Ljava_lang_ClassLoader_Z, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		/// <summary>
		/// No local references are created here, because the Class argument is already a Java
		/// object wrapper whose handle goes straight into the JValue.
		/// </summary>
		[Register ("getModuleAdapter", "(Ljava/lang/Class;)Ldagger/internal/ModuleAdapter;", "GetGetModuleAdapter_Ljava_lang_Class_Handler")]
		public override unsafe Dagger.Internal.ModuleAdapter GetModuleAdapter (Java.Lang.Class p0)
		{
			if (id_getModuleAdapter_Ljava_lang_Class_ == IntPtr.Zero)
				id_getModuleAdapter_Ljava_lang_Class_ = JNIEnv.GetMethodID (class_ref, "getModuleAdapter", "(Ljava/lang/Class;)Ldagger/internal/ModuleAdapter;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			return global::Java.Lang.Object.GetObject<Dagger.Internal.ModuleAdapter> (JNIEnv.CallObjectMethod (Handle, id_getModuleAdapter_Ljava_lang_Class_, __args), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Forwards to Java getStaticInjection the same way, and the wrapper takes ownership of the
		/// returned local reference.
		/// </summary>
		[Register ("getStaticInjection", "(Ljava/lang/Class;)Ldagger/internal/StaticInjection;", "GetGetStaticInjection_Ljava_lang_Class_Handler")]
		public override unsafe Dagger.Internal.StaticInjection GetStaticInjection (Java.Lang.Class p0)
		{
			if (id_getStaticInjection_Ljava_lang_Class_ == IntPtr.Zero)
				id_getStaticInjection_Ljava_lang_Class_ = JNIEnv.GetMethodID (class_ref, "getStaticInjection", "(Ljava/lang/Class;)Ldagger/internal/StaticInjection;");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			return global::Java.Lang.Object.GetObject<Dagger.Internal.StaticInjection> (JNIEnv.CallObjectMethod (Handle, id_getStaticInjection_Ljava_lang_Class_, __args), JniHandleOwnership.TransferLocalRef);
		}
	}
}
