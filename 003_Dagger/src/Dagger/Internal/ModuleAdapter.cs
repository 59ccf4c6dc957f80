/*
 * Exposes the Java abstract class dagger/internal/ModuleAdapter to C# in both directions. The
 * properties read and write Java instance fields directly through JNI; each one resolves its field
 * ID on first use and caches it in a static field. GetBindings and NewModule can be overridden in
 * C#. Java invokes the n_ entry points through delegates built by the handler methods named in
 * each Register attribute, and those entry points turn raw handles into wrappers and call the
 * managed override. Calls made from C# choose virtual or non-virtual JNI dispatch by comparing the
 * runtime type with ThresholdType.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Dagger.Internal
{
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='ModuleAdapter']"
	[global::Android.Runtime.Register ("dagger/internal/ModuleAdapter", DoNotGenerateAcw=true)]
	public abstract partial class ModuleAdapter : Java.Lang.Object {
		
		/// <summary>
		/// These hold the field IDs for the Java instance fields behind the properties below; zero
		/// means the ID has not been looked up yet.
		/// </summary>
		static IntPtr complete_jfieldId;
		static IntPtr includes_jfieldId;
		static IntPtr injectableTypes_jfieldId;
		static IntPtr library_jfieldId;
		static IntPtr moduleClass_jfieldId;
		static IntPtr overrides_jfieldId;
		static IntPtr staticInjections_jfieldId;
		
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor_Ljava_lang_Class_arrayLjava_lang_String_arrayLjava_lang_Class_ZarrayLjava_lang_Class_ZZ;
		static IntPtr id_equals_Ljava_lang_Object_;
		/// <summary>
		/// These cache the delegates handed to the Java runtime for the overridable methods; each
		/// one is created on first request by its handler method.
		/// </summary>
		static Delegate cb_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_;
#pragma warning disable 0169
		static IntPtr id_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_;
#pragma warning restore 0169
		static IntPtr id_hashCode;
		static Delegate cb_newModule;
#pragma warning disable 0169
		static IntPtr id_newModule;
#pragma warning restore 0169

		/// <summary>
		/// Backed by a Java boolean field (signature "Z"). The getter and the setter each resolve
		/// the field ID if it is still zero, so either one may run first.
		/// </summary>
		[Register ("complete")]
		public bool Complete {
			get {
				if (complete_jfieldId == IntPtr.Zero)
					complete_jfieldId = JNIEnv.GetFieldID (class_ref, "complete", "Z");
				return JNIEnv.GetBooleanField (Handle, complete_jfieldId);
			}
			set {
				if (complete_jfieldId == IntPtr.Zero)
					complete_jfieldId = JNIEnv.GetFieldID (class_ref, "complete", "Z");
				try {
					JNIEnv.SetField (Handle, complete_jfieldId, value);
				} finally {
				}
			}
		}

		[Register ("includes")]
		public global::System.Collections.Generic.IList<Java.Lang.Class> Includes {
			get {
				if (includes_jfieldId == IntPtr.Zero)
					includes_jfieldId = JNIEnv.GetFieldID (class_ref, "includes", "[Ljava/lang/Class;");
				// GetObjectField returns a local reference, and TransferLocalRef gives that
				// reference to FromJniHandle, so the caller does not delete it.
				return global::Android.Runtime.JavaArray<Java.Lang.Class>.FromJniHandle (JNIEnv.GetObjectField (Handle, includes_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (includes_jfieldId == IntPtr.Zero)
					includes_jfieldId = JNIEnv.GetFieldID (class_ref, "includes", "[Ljava/lang/Class;");
				// The converted array is a local reference created only to pass to SetField. The
				// finally block deletes it even if SetField throws, and once stored the Java field
				// refers to the array on its own.
				IntPtr native_value = global::Android.Runtime.JavaArray<Java.Lang.Class>.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, includes_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		[Register ("injectableTypes")]
		public global::System.Collections.Generic.IList<string> InjectableTypes {
			get {
				if (injectableTypes_jfieldId == IntPtr.Zero)
					injectableTypes_jfieldId = JNIEnv.GetFieldID (class_ref, "injectableTypes", "[Ljava/lang/String;");
				// Uses the same ownership pattern as Includes, but with String elements
				// ("[Ljava/lang/String;").
				return global::Android.Runtime.JavaArray<string>.FromJniHandle (JNIEnv.GetObjectField (Handle, injectableTypes_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (injectableTypes_jfieldId == IntPtr.Zero)
					injectableTypes_jfieldId = JNIEnv.GetFieldID (class_ref, "injectableTypes", "[Ljava/lang/String;");
				IntPtr native_value = global::Android.Runtime.JavaArray<string>.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, injectableTypes_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		[Register ("library")]
		public bool Library {
			get {
				if (library_jfieldId == IntPtr.Zero)
					library_jfieldId = JNIEnv.GetFieldID (class_ref, "library", "Z");
				return JNIEnv.GetBooleanField (Handle, library_jfieldId);
			}
			set {
				if (library_jfieldId == IntPtr.Zero)
					library_jfieldId = JNIEnv.GetFieldID (class_ref, "library", "Z");
				try {
					JNIEnv.SetField (Handle, library_jfieldId, value);
				} finally {
				}
			}
		}

		[Register ("moduleClass")]
		public Java.Lang.Class ModuleClass {
			get {
				if (moduleClass_jfieldId == IntPtr.Zero)
					moduleClass_jfieldId = JNIEnv.GetFieldID (class_ref, "moduleClass", "Ljava/lang/Class;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, moduleClass_jfieldId);
				// Wraps the returned Class, and TransferLocalRef makes the wrapper the owner of
				// the local reference.
				return global::Java.Lang.Object.GetObject<Java.Lang.Class> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (moduleClass_jfieldId == IntPtr.Zero)
					moduleClass_jfieldId = JNIEnv.GetFieldID (class_ref, "moduleClass", "Ljava/lang/Class;");
				// The local handle exists only for SetField and is freed in the finally block, as
				// in the Includes setter.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, moduleClass_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		[Register ("overrides")]
		public bool Overrides {
			get {
				if (overrides_jfieldId == IntPtr.Zero)
					overrides_jfieldId = JNIEnv.GetFieldID (class_ref, "overrides", "Z");
				return JNIEnv.GetBooleanField (Handle, overrides_jfieldId);
			}
			set {
				if (overrides_jfieldId == IntPtr.Zero)
					overrides_jfieldId = JNIEnv.GetFieldID (class_ref, "overrides", "Z");
				try {
					JNIEnv.SetField (Handle, overrides_jfieldId, value);
				} finally {
				}
			}
		}

		[Register ("staticInjections")]
		public global::System.Collections.Generic.IList<Java.Lang.Class> StaticInjections {
			get {
				if (staticInjections_jfieldId == IntPtr.Zero)
					staticInjections_jfieldId = JNIEnv.GetFieldID (class_ref, "staticInjections", "[Ljava/lang/Class;");
				return global::Android.Runtime.JavaArray<Java.Lang.Class>.FromJniHandle (JNIEnv.GetObjectField (Handle, staticInjections_jfieldId), JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (staticInjections_jfieldId == IntPtr.Zero)
					staticInjections_jfieldId = JNIEnv.GetFieldID (class_ref, "staticInjections", "[Ljava/lang/Class;");
				IntPtr native_value = global::Android.Runtime.JavaArray<Java.Lang.Class>.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, staticInjections_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Every field and method ID lookup in this class goes through this property. FindClass
		/// fills java_class_handle on the first call and returns the cached reference afterwards.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/ModuleAdapter", ref java_class_handle); 
			}
		}
		
		/// <summary>
		/// Adopts an existing Java reference; transfer says who owns that reference.
		/// </summary>
		protected ModuleAdapter (IntPtr javaReference, JniHandleOwnership transfer) 
			: base (javaReference, transfer)
		{
		}
		
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ModuleAdapter); }
		}

		/// <summary>
		/// Named as the connector in GetBindings' Register attribute. It builds the delegate around
		/// n_GetBindings once and returns the cached delegate on every later request.
		/// </summary>
		static Delegate GetGetBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_Handler ()
		{
			if (cb_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_ == null)
				cb_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_);
			return cb_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_;
		}

		/// <summary>
		/// Java calls this entry point to reach a managed GetBindings. DoNotTransfer is used
		/// because the caller keeps ownership of the references. The handles are wrapped and passed
		/// to the virtual GetBindings, which dispatches to the C# override.
		/// </summary>
		static void n_GetBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Dagger.Internal.ModuleAdapter __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.ModuleAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Dagger.Internal.BindingsGroup p0 = global::Java.Lang.Object.GetObject<global::Dagger.Internal.BindingsGroup> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Object p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.GetBindings (p0, p1);
		}

		[Register ("getBindings", "(Ldagger/internal/BindingsGroup;Ljava/lang/Object;)V", "GetGetBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_Handler")]
		public virtual unsafe void GetBindings (global::Dagger.Internal.BindingsGroup p0, global::Java.Lang.Object p1)
		{
			if (id_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_ == IntPtr.Zero)
				id_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "getBindings", "(Ldagger/internal/BindingsGroup;Ljava/lang/Object;)V");
			// Both arguments are packed into stack-allocated JValues that stay valid only for this
			// call.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			// If the object is exactly the threshold type, as with ModuleAdapterInvoker, a plain
			// virtual call reaches the Java implementation. For a C# subclass, a virtual call
			// would come back through n_GetBindings into the managed override and recurse, so
			// instead the method of ThresholdClass is called non-virtually. Its method ID is
			// looked up on every such call rather than cached.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_getBindings_Ldagger_internal_BindingsGroup_Ljava_lang_Object_, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBindings", "(Ldagger/internal/BindingsGroup;Ljava/lang/Object;)V"), __args);
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='ModuleAdapter']/method[@name='hashCode' and count(parameter)=0]"
		[Register ("hashCode", "()I", "")]
		public sealed override unsafe int GetHashCode ()
		{
			// This method is sealed and its Register attribute has no connector, so C# subclasses
			// cannot replace it and it always calls Java's hashCode.
			if (id_hashCode == IntPtr.Zero)
				id_hashCode = JNIEnv.GetMethodID (class_ref, "hashCode", "()I");
			try {
				return JNIEnv.CallIntMethod  (Handle, id_hashCode);
			} finally {
			}
		}

		/// <summary>
		/// Plays the same role as the getBindings handler, but for newModule.
		/// </summary>
		static Delegate GetNewModuleHandler ()
		{
			if (cb_newModule == null)
				cb_newModule = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_NewModule);
			return cb_newModule;
		}

		static IntPtr n_NewModule (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.ModuleAdapter __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.ModuleAdapter> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result becomes a new local reference, which Java receives as the return
			// value of newModule.
			return JNIEnv.ToLocalJniHandle (__this.NewModule ());
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='ModuleAdapter']/method[@name='newModule' and count(parameter)=0]"
		[Register ("newModule", "()Ljava/lang/Object;", "GetNewModuleHandler")]
		protected virtual unsafe global::Java.Lang.Object NewModule ()
		{
			if (id_newModule == IntPtr.Zero)
				id_newModule = JNIEnv.GetMethodID (class_ref, "newModule", "()Ljava/lang/Object;");
			try {
				// Makes the same virtual versus non-virtual choice as GetBindings. Each returned
				// local reference is wrapped with TransferLocalRef, so the wrapper owns it.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_newModule), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "newModule", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}
	}
}
