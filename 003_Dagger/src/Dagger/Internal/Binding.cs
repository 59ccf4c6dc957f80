/*
 * Exposes the Java class dagger/internal/Binding and its nested exception to .NET through JNI, so
 * managed code can read the Java fields, call the Java methods and subclass the class. Each field
 * or method looks up its JNI ID on first use and caches it in a static field, so later calls skip
 * the lookup. Calls from .NET go through a virtual JNI call when the instance is exactly
 * ThresholdType, and through a nonvirtual call on ThresholdClass when it is a managed subclass.
 * Calls from Java arrive through the static n_ methods, whose delegates are built by the handler
 * methods named in each Register attribute. Local references made for arguments are released in
 * finally blocks once the call returns.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;


namespace Dagger.Internal {

	[global::Android.Runtime.Register ("dagger/internal/Binding", DoNotGenerateAcw=true)]
	public abstract partial class Binding : global::Java.Lang.Object, global::Dagger.IMembersInjector, global::Javax.Inject.IProvider {

		/// <summary>
		/// Mirrors the Java constant registered as IS_SINGLETON; because it is a C# const, the
		/// value true is compiled into any code that uses it rather than read from Java at run
		/// time.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("IS_SINGLETON")]
		protected const bool IsSingleton = true;

		/// <summary>
		/// Counterpart of IsSingleton holding false; it is also a compile-time constant, so
		/// changing it here does not change the Java field.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("NOT_SINGLETON")]
		protected const bool NotSingleton = false;


		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/field[@name='UNRESOLVED']"
		[Register ("UNRESOLVED")]
		public static global::Dagger.Internal.Binding Unresolved {
			// Reads the static Java field on every access; only the field ID is cached, so a new
			// value on the Java side is seen on the next read.
			get {
				if (UNRESOLVED_jfieldId == IntPtr.Zero)
					UNRESOLVED_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "UNRESOLVED", "Ldagger/internal/Binding;");
				// The static read needs the class reference instead of an instance handle, because
				// the field belongs to the class.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, UNRESOLVED_jfieldId);
				// GetObject takes ownership of the local reference through TransferLocalRef, so no
				// DeleteLocalRef follows here.
				return global::Java.Lang.Object.GetObject<Dagger.Internal.Binding> (__ret, JniHandleOwnership.TransferLocalRef);
			}
		}
		/// <summary>
		/// Zero until the first read of Unresolved looks up the field ID; every later read reuses
		/// the stored ID.
		/// </summary>
		static IntPtr UNRESOLVED_jfieldId;


		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/field[@name='membersKey']"
		[Register ("membersKey")]
		public string MembersKey {
			// The getter and the setter share membersKey_jfieldId, and whichever runs first fills
			// it.
			get {
				if (membersKey_jfieldId == IntPtr.Zero)
					membersKey_jfieldId = JNIEnv.GetFieldID (class_ref, "membersKey", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, membersKey_jfieldId);
				// GetString turns the Java string into a .NET string and, with TransferLocalRef,
				// also releases the local reference it was given.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (membersKey_jfieldId == IntPtr.Zero)
					membersKey_jfieldId = JNIEnv.GetFieldID (class_ref, "membersKey", "Ljava/lang/String;");
				// NewString makes a local reference that is needed only for the SetField call; the
				// Java field keeps its own reference to the string.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
				// If SetField throws, the finally block below still releases the local string
				// reference.
				JNIEnv.SetField (Handle, membersKey_jfieldId, native_value);
				} finally {
					// Deleting the local reference after every write keeps repeated sets from
					// using up the JNI local reference table.
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Cached ID of the Java field membersKey, shared by both accessors of MembersKey.
		/// </summary>
		static IntPtr membersKey_jfieldId;


		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/field[@name='provideKey']"
		[Register ("provideKey")]
		public string ProvideKey {
			// Works like MembersKey but targets the Java field provideKey; the two keys are
			// separate fields with separate cached IDs.
			get {
				if (provideKey_jfieldId == IntPtr.Zero)
					provideKey_jfieldId = JNIEnv.GetFieldID (class_ref, "provideKey", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, provideKey_jfieldId);
				// The local reference from GetObjectField is handed to GetString, which converts
				// the string and releases the reference.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (provideKey_jfieldId == IntPtr.Zero)
					provideKey_jfieldId = JNIEnv.GetFieldID (class_ref, "provideKey", "Ljava/lang/String;");
				// The new local string reference lives only until the finally block below; the
				// field assignment does not depend on it afterwards.
				IntPtr native_value = JNIEnv.NewString (value);
				try {
				JNIEnv.SetField (Handle, provideKey_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Cached ID of the Java field provideKey; it stays zero until ProvideKey is first read or
		/// written.
		/// </summary>
		static IntPtr provideKey_jfieldId;


		// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/field[@name='requiredBy']"
		[Register ("requiredBy")]
		public global::Java.Lang.Object RequiredBy {
			// The field is typed java.lang.Object, so the getter returns a general
			// Java.Lang.Object wrapper rather than a more specific type.
			get {
				if (requiredBy_jfieldId == IntPtr.Zero)
					requiredBy_jfieldId = JNIEnv.GetFieldID (class_ref, "requiredBy", "Ljava/lang/Object;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, requiredBy_jfieldId);
				// TransferLocalRef lets GetObject take over the local reference from
				// GetObjectField.
				return global::Java.Lang.Object.GetObject<Java.Lang.Object> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (requiredBy_jfieldId == IntPtr.Zero)
					requiredBy_jfieldId = JNIEnv.GetFieldID (class_ref, "requiredBy", "Ljava/lang/Object;");
				// ToLocalJniHandle gives a fresh local reference to the Java object behind value,
				// and the finally block deletes it once the field is set.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				try {
				JNIEnv.SetField (Handle, requiredBy_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}
		/// <summary>
		/// Cached ID of the Java field requiredBy, shared by the getter and the setter.
		/// </summary>
		static IntPtr requiredBy_jfieldId;

		/// <summary>
		/// Passing java_class_handle by ref lets FindClass store the class reference there, so the
		/// class is looked up once and every later access returns the stored handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/Binding", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class used as the target of nonvirtual calls when the instance is a managed
		/// subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Each method compares GetType() with this value; they are equal only when the instance is
		/// exactly this wrapper type and not a managed subclass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (Binding); }
		}

		/// <summary>
		/// Wraps a Java object that already exists; transfer states whether this wrapper takes over
		/// the given reference or leaves it to the caller.
		/// </summary>
		protected Binding (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		internal static IntPtr java_class_handle;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/constructor[@name='Binding' and count(parameter)=4 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='boolean'] and parameter[4][@type='java.lang.Object']]"
		[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;ZLjava/lang/Object;)V", "")]
		[ObsoleteAttribute ("This class will be removed in a future release.")]
		public unsafe Binding (string p0, string p1, bool p2, global::Java.Lang.Object p3)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already attached to this instance, nothing more is created.
			if (Handle != IntPtr.Zero)
				return;

			// Only the two strings need new local references; the bool goes into a JValue as it
			// is, and the Java object is passed through its existing handle.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				// Example: for a managed class MyBinding derived from Binding, GetType() is
				// MyBinding, so the instance is created from MyBinding's own Java peer class by
				// signature, and Java then dispatches calls to MyBinding's overrides.
				if (GetType () != typeof (Binding)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/String;ZLjava/lang/Object;)V", new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)),
							JniHandleOwnership.TransferLocalRef);
					// The object is allocated and attached with SetHandle before
					// FinishCreateInstance runs the Java constructor, so callbacks made during
					// construction can reach this managed instance.
					JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Ljava/lang/String;ZLjava/lang/Object;)V", new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3));
					return;
				}

				// For the exact type, the constructor ID for this signature is looked up once on
				// class_ref and cached.
				if (id_ctor_Ljava_lang_String_Ljava_lang_String_ZLjava_lang_Object_ == IntPtr.Zero)
					id_ctor_Ljava_lang_String_Ljava_lang_String_ZLjava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;ZLjava/lang/Object;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_ZLjava_lang_Object_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_ZLjava_lang_Object_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3));
			} finally {
				// Both string local references are released after construction finishes or fails;
				// the Java object keeps whatever it stored from them.
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}
		/// <summary>
		/// Cached ID of the four-argument constructor, used only on the exact-type path.
		/// </summary>
		static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_ZLjava_lang_Object_;


		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='isCycleFree' and count(parameter)=0]"
		public virtual unsafe bool CycleFree {
			[Register ("isCycleFree", "()Z", "GetIsCycleFreeHandler")]
			get {
				if (id_isCycleFree == IntPtr.Zero)
					id_isCycleFree = JNIEnv.GetMethodID (class_ref, "isCycleFree", "()Z");
				try {

					// Example: if MyBinding overrides CycleFree and its getter calls
					// base.CycleFree, a virtual JNI call would be sent by Java back into that
					// override through n_IsCycleFree and recurse without end. The nonvirtual call
					// runs the Java implementation in ThresholdClass instead. That branch looks up
					// the method ID on every call rather than using the cached one.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod  (Handle, id_isCycleFree);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isCycleFree", "()Z"));
				} finally {
				}
			}
			// The setter follows the same rule for choosing a virtual or nonvirtual call; its
			// single argument is placed in a JValue on the stack.
			[Register ("setCycleFree", "(Z)V", "GetSetCycleFree_ZHandler")]
			set {
				if (id_setCycleFree_Z == IntPtr.Zero)
					id_setCycleFree_Z = JNIEnv.GetMethodID (class_ref, "setCycleFree", "(Z)V");
				// stackalloc keeps the argument array on the stack for the length of the JNI call,
				// so nothing has to be freed afterwards.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setCycleFree_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setCycleFree", "(Z)V"), __args);
			}
		}

		/// <summary>
		/// Holds the delegate built for callbacks from Java; it is created on the first request and
		/// then reused.
		/// </summary>
		static Delegate cb_isCycleFree;
		#pragma warning disable 0169
		static Delegate GetIsCycleFreeHandler ()
		{
			if (cb_isCycleFree == null)
				cb_isCycleFree = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsCycleFree);
			return cb_isCycleFree;
		}

		/// <summary>
		/// Entry point from Java: DoNotTransfer is used because the JNI caller still owns
		/// native__this, and reading CycleFree here dispatches to any managed override.
		/// </summary>
		static bool n_IsCycleFree (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.CycleFree;
		}
		#pragma warning restore 0169

		static Delegate cb_setCycleFree_Z;
		#pragma warning disable 0169
		/// <summary>
		/// Builds the callback delegate for setCycleFree once and hands out the same delegate on
		/// every later request.
		/// </summary>
		static Delegate GetSetCycleFree_ZHandler ()
		{
			if (cb_setCycleFree_Z == null)
				cb_setCycleFree_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetCycleFree_Z);
			return cb_setCycleFree_Z;
		}

		/// <summary>
		/// Called from Java with the new value in p0; the assignment goes through the property
		/// setter, so a managed override receives it.
		/// </summary>
		static void n_SetCycleFree_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.CycleFree = p0;
		}
		#pragma warning restore 0169

		static IntPtr id_isCycleFree;
		static IntPtr id_setCycleFree_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='isLinked' and count(parameter)=0]"
		public virtual unsafe bool IsLinked {
			// IsLinked has only a getter, so there is a callback for reading it but none for
			// writing it.
			[Register ("isLinked", "()Z", "GetIsLinkedHandler")]
			get {
				if (id_isLinked == IntPtr.Zero)
					id_isLinked = JNIEnv.GetMethodID (class_ref, "isLinked", "()Z");
				try {

					// As with CycleFree, a managed subclass gets a nonvirtual call so an override
					// that calls base does not loop back into itself.
					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod  (Handle, id_isLinked);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isLinked", "()Z"));
				} finally {
				}
			}
		}

		static Delegate cb_isLinked;
		#pragma warning disable 0169
		static Delegate GetIsLinkedHandler ()
		{
			if (cb_isLinked == null)
				cb_isLinked = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLinked);
			return cb_isLinked;
		}

		/// <summary>
		/// Finds the managed peer of the Java object without taking its reference and returns what
		/// IsLinked reports on it.
		/// </summary>
		static bool n_IsLinked (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsLinked;
		}
		#pragma warning restore 0169

		static IntPtr id_isLinked;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='isVisiting' and count(parameter)=0]"
		public virtual unsafe bool Visiting {
			// Visiting is read and written like CycleFree, each accessor with its own cached
			// method ID and callback.
			[Register ("isVisiting", "()Z", "GetIsVisitingHandler")]
			get {
				if (id_isVisiting == IntPtr.Zero)
					id_isVisiting = JNIEnv.GetMethodID (class_ref, "isVisiting", "()Z");
				try {

					if (GetType () == ThresholdType)
						return JNIEnv.CallBooleanMethod  (Handle, id_isVisiting);
					else
						return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "isVisiting", "()Z"));
				} finally {
				}
			}
			[Register ("setVisiting", "(Z)V", "GetSetVisiting_ZHandler")]
			set {
				if (id_setVisiting_Z == IntPtr.Zero)
					id_setVisiting_Z = JNIEnv.GetMethodID (class_ref, "setVisiting", "(Z)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);
				// A virtual call is used for the exact type, and a nonvirtual one on
				// ThresholdClass for a managed subclass.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setVisiting_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setVisiting", "(Z)V"), __args);
			}
		}

		static Delegate cb_isVisiting;
		#pragma warning disable 0169
		static Delegate GetIsVisitingHandler ()
		{
			if (cb_isVisiting == null)
				cb_isVisiting = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsVisiting);
			return cb_isVisiting;
		}

		static bool n_IsVisiting (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Visiting;
		}
		#pragma warning restore 0169

		static Delegate cb_setVisiting_Z;
		#pragma warning disable 0169
		static Delegate GetSetVisiting_ZHandler ()
		{
			if (cb_setVisiting_Z == null)
				cb_setVisiting_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetVisiting_Z);
			return cb_setVisiting_Z;
		}

		/// <summary>
		/// Passes the value from Java through the property setter, so a managed override of
		/// Visiting takes part.
		/// </summary>
		static void n_SetVisiting_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Visiting = p0;
		}
		#pragma warning restore 0169

		static IntPtr id_isVisiting;
		static IntPtr id_setVisiting_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='attach' and count(parameter)=1 and parameter[1][@type='dagger.internal.Linker']]"
		[Register ("attach", "(Ldagger/internal/Linker;)V", "GetAttach_Ldagger_internal_Linker_Handler")]
		public virtual unsafe void Attach (global::Dagger.Internal.Linker p0)
		{
			// The Linker argument is passed through its existing handle, so no new local reference
			// is made and none is deleted.
			if (id_attach_Ldagger_internal_Linker_ == IntPtr.Zero)
				id_attach_Ldagger_internal_Linker_ = JNIEnv.GetMethodID (class_ref, "attach", "(Ldagger/internal/Linker;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_attach_Ldagger_internal_Linker_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "attach", "(Ldagger/internal/Linker;)V"), __args);
			} finally {
				// KeepAlive keeps p0 reachable until the JNI call has returned, so its Java
				// reference cannot be released while the call is still running.
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate cb_attach_Ldagger_internal_Linker_;
		#pragma warning disable 0169
		static Delegate GetAttach_Ldagger_internal_Linker_Handler ()
		{
			if (cb_attach_Ldagger_internal_Linker_ == null)
				cb_attach_Ldagger_internal_Linker_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Attach_Ldagger_internal_Linker_);
			return cb_attach_Ldagger_internal_Linker_;
		}

		static void n_Attach_Ldagger_internal_Linker_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Linker from Java is wrapped with DoNotTransfer, because the reference still
			// belongs to the JNI caller.
			global::Dagger.Internal.Linker p0 = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Attach (p0);
		}
		#pragma warning restore 0169

		static IntPtr id_attach_Ldagger_internal_Linker_;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='dependedOn' and count(parameter)=0]"
		[Register ("dependedOn", "()Z", "GetDependedOnHandler")]
		public virtual unsafe bool DependedOn ()
		{
			if (id_dependedOn == IntPtr.Zero)
				id_dependedOn = JNIEnv.GetMethodID (class_ref, "dependedOn", "()Z");
			try {

				// DependedOn and SetDependedOn are separate methods rather than one property, but
				// they choose between virtual and nonvirtual calls in the same way.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_dependedOn);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "dependedOn", "()Z"));
			} finally {
			}
		}

		static Delegate cb_dependedOn;
		#pragma warning disable 0169
		static Delegate GetDependedOnHandler ()
		{
			if (cb_dependedOn == null)
				cb_dependedOn = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_DependedOn);
			return cb_dependedOn;
		}

		static bool n_DependedOn (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DependedOn ();
		}
		#pragma warning restore 0169

		static IntPtr id_dependedOn;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='get' and count(parameter)=0]"
		[Register ("get", "()Ljava/lang/Object;", "GetGetHandler")]
		public virtual unsafe global::Java.Lang.Object Get ()
		{
			// The method ID for get is cached on first use; the nonvirtual branch looks it up
			// again on every call.
			if (id_get == IntPtr.Zero)
				id_get = JNIEnv.GetMethodID (class_ref, "get", "()Ljava/lang/Object;");
			try {

				// The returned local reference is handed to GetObject with TransferLocalRef, which
				// takes ownership of it.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_get), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "get", "()Ljava/lang/Object;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static Delegate cb_get;
		#pragma warning disable 0169
		static Delegate GetGetHandler ()
		{
			if (cb_get == null)
				cb_get = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Get);
			return cb_get;
		}

		static IntPtr n_Get (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle turns the managed result into a local reference that is returned to
			// Java as the method's result.
			return JNIEnv.ToLocalJniHandle (__this.Get ());
		}
		#pragma warning restore 0169

		static IntPtr id_get;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='getDependencies' and count(parameter)=2 and parameter[1][@type='java.util.Set&lt;dagger.internal.Binding&lt;?>&gt;'] and parameter[2][@type='java.util.Set&lt;dagger.internal.Binding&lt;?>&gt;']]"
		[Register ("getDependencies", "(Ljava/util/Set;Ljava/util/Set;)V", "GetGetDependencies_Ljava_util_Set_Ljava_util_Set_Handler")]
		public virtual unsafe void GetDependencies (global::System.Collections.ICollection p0, global::System.Collections.ICollection p1)
		{
			if (id_getDependencies_Ljava_util_Set_Ljava_util_Set_ == IntPtr.Zero)
				id_getDependencies_Ljava_util_Set_Ljava_util_Set_ = JNIEnv.GetMethodID (class_ref, "getDependencies", "(Ljava/util/Set;Ljava/util/Set;)V");
			// The argument array is created before the try so that the finally block can read both
			// handles and delete them.
			JValue* __args = stackalloc JValue [2];
			try {
				// JavaSet.ToLocalJniHandle gives a local reference to a java.util.Set for each
				// collection, because the Java method takes sets.
				__args [0] = new JValue (global::Android.Runtime.JavaSet.ToLocalJniHandle (p0)); 
				__args [1] = new JValue (global::Android.Runtime.JavaSet.ToLocalJniHandle (p1)); 

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_getDependencies_Ljava_util_Set_Ljava_util_Set_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDependencies", "(Ljava/util/Set;Ljava/util/Set;)V"), __args);
			} finally {
				// Both local set references are deleted and both collections are kept alive until
				// the call has returned.
				JNIEnv.DeleteLocalRef (__args [0].l);
				global::System.GC.KeepAlive (p0);
				JNIEnv.DeleteLocalRef (__args [1].l);
				global::System.GC.KeepAlive (p1);
			}
		}

		static Delegate cb_getDependencies_Ljava_util_Set_Ljava_util_Set_;
		#pragma warning disable 0169
		static Delegate GetGetDependencies_Ljava_util_Set_Ljava_util_Set_Handler ()
		{
			if (cb_getDependencies_Ljava_util_Set_Ljava_util_Set_ == null)
				cb_getDependencies_Ljava_util_Set_Ljava_util_Set_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetDependencies_Ljava_util_Set_Ljava_util_Set_);
			return cb_getDependencies_Ljava_util_Set_Ljava_util_Set_;
		}

		static void n_GetDependencies_Ljava_util_Set_Ljava_util_Set_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// FromJniHandle wraps each Java set as an ICollection without taking its reference, so
			// an override receives the sets that the Java caller passed.
			global::System.Collections.ICollection p0 = global::Android.Runtime.JavaSet.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.ICollection p1 = global::Android.Runtime.JavaSet.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.GetDependencies (p0, p1);
		}
		#pragma warning restore 0169

		static IntPtr id_getDependencies_Ljava_util_Set_Ljava_util_Set_;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='injectMembers' and count(parameter)=1 and parameter[1][@type='java.lang.Object']]"
		[Register ("injectMembers", "(Ljava/lang/Object;)V", "GetInjectMembers_Ljava_lang_Object_Handler")]
		public virtual unsafe void InjectMembers (global::Java.Lang.Object p0)
		{
			if (id_injectMembers_Ljava_lang_Object_ == IntPtr.Zero)
				id_injectMembers_Ljava_lang_Object_ = JNIEnv.GetMethodID (class_ref, "injectMembers", "(Ljava/lang/Object;)V");
			try {
				JValue* __args = stackalloc JValue [1];
				// The target object is passed through its own handle, and KeepAlive in finally
				// holds it until the call has returned.
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_injectMembers_Ljava_lang_Object_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "injectMembers", "(Ljava/lang/Object;)V"), __args);
			} finally {
				global::System.GC.KeepAlive (p0);
			}
		}

		static Delegate cb_injectMembers_Ljava_lang_Object_;
		#pragma warning disable 0169
		static Delegate GetInjectMembers_Ljava_lang_Object_Handler ()
		{
			if (cb_injectMembers_Ljava_lang_Object_ == null)
				cb_injectMembers_Ljava_lang_Object_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_InjectMembers_Ljava_lang_Object_);
			return cb_injectMembers_Ljava_lang_Object_;
		}

		static void n_InjectMembers_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The object to inject into arrives as a general Java.Lang.Object wrapper, taken
			// without ownership of its reference.
			global::Java.Lang.Object p0 = global::Java.Lang.Object.GetObject<Java.Lang.Object> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.InjectMembers (p0);
		}
		#pragma warning restore 0169

		static IntPtr id_injectMembers_Ljava_lang_Object_;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='library' and count(parameter)=0]"
		[Register ("library", "()Z", "GetLibraryHandler")]
		public virtual unsafe bool Library ()
		{
			if (id_library == IntPtr.Zero)
				id_library = JNIEnv.GetMethodID (class_ref, "library", "()Z");
			try {

				// Library and SetLibrary use the same call pattern as DependedOn and
				// SetDependedOn, each with its own cached ID and callback.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_library);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "library", "()Z"));
			} finally {
			}
		}

		static Delegate cb_library;
		#pragma warning disable 0169
		static Delegate GetLibraryHandler ()
		{
			if (cb_library == null)
				cb_library = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_Library);
			return cb_library;
		}

		static bool n_Library (IntPtr jnienv, IntPtr native__this)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Library ();
		}
		#pragma warning restore 0169

		static IntPtr id_library;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='setDependedOn' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setDependedOn", "(Z)V", "GetSetDependedOn_ZHandler")]
		public virtual unsafe void SetDependedOn (bool p0)
		{
			if (id_setDependedOn_Z == IntPtr.Zero)
				id_setDependedOn_Z = JNIEnv.GetMethodID (class_ref, "setDependedOn", "(Z)V");
			try {
				// A bool argument needs no JNI reference, so the finally block has nothing to
				// release.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setDependedOn_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setDependedOn", "(Z)V"), __args);
			} finally {
			}
		}

		static Delegate cb_setDependedOn_Z;
		#pragma warning disable 0169
		static Delegate GetSetDependedOn_ZHandler ()
		{
			if (cb_setDependedOn_Z == null)
				cb_setDependedOn_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetDependedOn_Z);
			return cb_setDependedOn_Z;
		}

		static void n_SetDependedOn_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetDependedOn (p0);
		}
		#pragma warning restore 0169

		static IntPtr id_setDependedOn_Z;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Binding']/method[@name='setLibrary' and count(parameter)=1 and parameter[1][@type='boolean']]"
		[Register ("setLibrary", "(Z)V", "GetSetLibrary_ZHandler")]
		public virtual unsafe void SetLibrary (bool p0)
		{
			if (id_setLibrary_Z == IntPtr.Zero)
				id_setLibrary_Z = JNIEnv.GetMethodID (class_ref, "setLibrary", "(Z)V");
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (p0);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_setLibrary_Z, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setLibrary", "(Z)V"), __args);
			} finally {
			}
		}

		static Delegate cb_setLibrary_Z;
		#pragma warning disable 0169
		static Delegate GetSetLibrary_ZHandler ()
		{
			if (cb_setLibrary_Z == null)
				cb_setLibrary_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetLibrary_Z);
			return cb_setLibrary_Z;
		}

		static void n_SetLibrary_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			global::Dagger.Internal.Binding __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Binding> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetLibrary (p0);
		}
		#pragma warning restore 0169

		static IntPtr id_setLibrary_Z;
		/// <summary>
		/// Wraps the Java exception class nested inside Binding, with its own class reference,
		/// cached IDs and constructors.
		/// </summary>
		[Register ("dagger/internal/Binding$InvalidBindingException", DoNotGenerateAcw=true)]
		public class InvalidBindingException : global::Java.Lang.RuntimeException {
			/// <summary>
			/// Cached ID of the exception's Java field type, shared by both accessors of Type.
			/// </summary>
			static IntPtr type_jfieldId;

			// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Binding.InvalidBindingException']/field[@name='type']"
			[Register ("type")]
			public string Type {
				get {
					if (type_jfieldId == IntPtr.Zero)
						type_jfieldId = JNIEnv.GetFieldID (class_ref, "type", "Ljava/lang/String;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, type_jfieldId);
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (type_jfieldId == IntPtr.Zero)
						type_jfieldId = JNIEnv.GetFieldID (class_ref, "type", "Ljava/lang/String;");
					IntPtr native_value = JNIEnv.NewString (value);
					try {
					// The local string reference is released in finally whether or not the
					// assignment succeeds.
					JNIEnv.SetField (Handle, type_jfieldId, native_value);
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}

			/// <summary>
			/// new hides Binding.class_ref, so every lookup inside this class uses the exception's
			/// own Java class instead of Binding's.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("dagger/internal/Binding$InvalidBindingException", ref java_class_handle);
				}
			}

			/// <summary>
			/// Since this class has no virtual method wrappers of its own, ThresholdClass and
			/// ThresholdType only need to match the exception type.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Binding.InvalidBindingException); }
			}

			protected InvalidBindingException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
			internal static IntPtr java_class_handle;

			// Metadata.xml XPath constructor reference: path="/api/package[@name='dagger.internal']/class[@name='Binding.InvalidBindingException']/constructor[@name='Binding.InvalidBindingException' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
			[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
			[ObsoleteAttribute ("This class will be removed in a future release.")]
			public unsafe InvalidBindingException (string p0, string p1)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Same construction steps as Binding: an instance that already has a Java object
				// attached creates nothing more.
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_p0 = JNIEnv.NewString (p0);
				IntPtr native_p1 = JNIEnv.NewString (p1);
				try {
					// A managed subclass of the exception is created from its own Java peer type;
					// the exact type uses the cached constructor ID below.
					if (GetType () != typeof (InvalidBindingException)) {
						SetHandle (
								JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/String;)V", new JValue (native_p0), new JValue (native_p1)),
								JniHandleOwnership.TransferLocalRef);
						JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Ljava/lang/String;)V", new JValue (native_p0), new JValue (native_p1));
						return;
					}

					if (id_ctor_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
						id_ctor_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;)V");
					SetHandle (
							JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1));
				} finally {
					// Both message strings are released in finally after the Java constructor has
					// run or failed.
					JNIEnv.DeleteLocalRef (native_p0);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_;


			// Metadata.xml XPath constructor reference: path="/api/package[@name='dagger.internal']/class[@name='Binding.InvalidBindingException']/constructor[@name='Binding.InvalidBindingException' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.Throwable']]"
			[Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", "")]
			[ObsoleteAttribute ("This class will be removed in a future release.")]
			public unsafe InvalidBindingException (string p0, string p1, global::Java.Lang.Throwable p2)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				// The Throwable cause needs no new local reference, because p2 is passed through
				// its existing handle.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				IntPtr native_p1 = JNIEnv.NewString (p1);
				try {
					if (GetType () != typeof (InvalidBindingException)) {
						SetHandle (
								JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", new JValue (native_p0), new JValue (native_p1), new JValue (p2)),
								JniHandleOwnership.TransferLocalRef);
						JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V", new JValue (native_p0), new JValue (native_p1), new JValue (p2));
						return;
					}

					if (id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_ == IntPtr.Zero)
						id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/Throwable;)V");
					SetHandle (
							JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_, new JValue (native_p0), new JValue (native_p1), new JValue (p2)),
							JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the three-argument Java constructor on the object
					// that SetHandle attached above.
					JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_, new JValue (native_p0), new JValue (native_p1), new JValue (p2));
				} finally {
					JNIEnv.DeleteLocalRef (native_p0);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			static IntPtr id_ctor_Ljava_lang_String_Ljava_lang_String_Ljava_lang_Throwable_;
		}
	}
}
