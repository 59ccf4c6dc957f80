/*
 * Exposes the Java class dagger.internal.Linker and its nested types to .NET through JNI. Each
 * wrapped Java method follows the same path: resolve the Java class once into a cached handle,
 * look up the method ID on first use and keep it in a static field, then invoke it on the
 * wrapper's Handle. Java maps that come back are wrapped as dictionaries. The Java ErrorHandler
 * interface appears as IErrorHandler: IErrorHandlerInvoker wraps objects implemented in Java, and
 * ErrorHandler1 wraps the nested class Linker$ErrorHandler$1. Calls from Java land in static n_
 * methods, which turn raw handles back into managed objects before dispatching.
 */
using System;
using System.Collections.Generic;

using Android.Runtime;

using Dagger.Internal;

namespace Dagger.Internal {
	// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='Linker']"
	[global::Android.Runtime.Register ("dagger/internal/Linker", DoNotGenerateAcw=true)]
	public sealed class Linker : global::Java.Lang.Object {

		/// <summary>
		/// Class handle cache shared by every Linker wrapper; FindClass fills it on the first
		/// access to class_ref and returns it afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("dagger/internal/Linker", ref java_class_handle);
			}
		}

	        /// <summary>
	        /// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
	        /// managed type this wrapper stands for.
	        /// </summary>
	        protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Linker); }
		}

		/// <summary>
		/// Only wraps a reference that already exists, so .NET code gets a Linker from Java rather
		/// than constructing one. The transfer value decides whether the wrapper takes over that
		/// reference.
		/// </summary>
		internal Linker (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Ldagger_internal_Linker_Ldagger_internal_Loader_Ldagger_internal_Linker_ErrorHandler_;
		static IntPtr id_fullyLinkedBindings;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Linker']/method[@name='fullyLinkedBindings' and count(parameter)=0]"
		[Register ("fullyLinkedBindings", "()Ljava/util/Map;", "")]
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Dagger.Internal.Binding> FullyLinkedBindings ()
		{
			// The method ID is resolved only while the cached value is still zero. Every later
			// call reuses it.
			if (id_fullyLinkedBindings == IntPtr.Zero)
				id_fullyLinkedBindings = JNIEnv.GetMethodID (class_ref, "fullyLinkedBindings", "()Ljava/util/Map;");
			try {

				// TransferLocalRef hands the local reference returned by CallObjectMethod to the
				// dictionary wrapper, which is why nothing here deletes it.
				return global::Android.Runtime.JavaDictionary<string, global::Dagger.Internal.Binding>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_fullyLinkedBindings), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_installBindings_Ldagger_internal_BindingsGroup_;
		static IntPtr id_linkAll;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Linker']/method[@name='linkAll' and count(parameter)=0]"
		[Register ("linkAll", "()Ljava/util/Map;", "")]
		public unsafe global::System.Collections.Generic.IDictionary<string, global::Dagger.Internal.Binding> LinkAll ()
		{
			// Same lazy lookup and map wrapping as FullyLinkedBindings, but it calls the Java
			// linkAll method instead.
			if (id_linkAll == IntPtr.Zero)
				id_linkAll = JNIEnv.GetMethodID (class_ref, "linkAll", "()Ljava/util/Map;");
			try {

				return global::Android.Runtime.JavaDictionary<string, global::Dagger.Internal.Binding>.FromJniHandle (JNIEnv.CallObjectMethod (Handle, id_linkAll), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_linkRequested;
		// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/class[@name='Linker']/method[@name='linkRequested' and count(parameter)=0]"
		[Register ("linkRequested", "()V", "")]
		public unsafe void LinkRequested ()
		{
			if (id_linkRequested == IntPtr.Zero)
				id_linkRequested = JNIEnv.GetMethodID (class_ref, "linkRequested", "()V");
			try {
				// The method takes no arguments, so no JValue array is built.
				JNIEnv.CallVoidMethod (Handle, id_linkRequested);
			} finally {
			}
		}

		static IntPtr id_requestBinding_Ljava_lang_String_Ljava_lang_Object_;
		static IntPtr id_requestBinding_Ljava_lang_String_Ljava_lang_Object_ZZ;
		static IntPtr id_requestBinding_Ljava_lang_String_Ljava_lang_Object_Ljava_lang_ClassLoader_;
		static IntPtr id_requestBinding_Ljava_lang_String_Ljava_lang_Object_Ljava_lang_ClassLoader_ZZ;
		// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='Linker$DeferredBinding']"
		[global::Android.Runtime.Register ("dagger/internal/Linker$DeferredBinding", DoNotGenerateAcw=true)]
		public class DeferredBinding : global::Dagger.Internal.Binding {
			/// <summary>
			/// The protected constructor only wraps an existing Java reference of the nested class
			/// Linker$DeferredBinding.
			/// </summary>
			protected DeferredBinding (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='dagger.internal']/interface[@name='Linker$ErrorHandler']"
		[global::Android.Runtime.Register ("dagger/internal/Linker$ErrorHandler", "", "Dagger.Internal.Linker/IErrorHandlerInvoker")]
		public interface IErrorHandler : IJavaObject {
			// Metadata.xml XPath method reference: path="/api/package[@name='dagger.internal']/interface[@name='Linker$ErrorHandler']/method[@name='handleErrors' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;java.lang.String&gt;']]"
			[global::Android.Runtime.Register ("handleErrors", "(Ljava/util/List;)V", "GetHandleErrors_Ljava_util_List_Handler:Dagger.Internal.Linker/IErrorHandlerInvoker, Zenteza.Android")]
			void HandleErrors (global::System.Collections.Generic.IList<string> p0);

		}

		// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='Linker$SingletonBinding']"
		[global::Android.Runtime.Register ("dagger/internal/Linker$SingletonBinding", DoNotGenerateAcw=true)]
		public class SingletonBinding : global::Dagger.Internal.Binding {
			/// <summary>
			/// As with DeferredBinding, instances come only from existing Java references.
			/// </summary>
			protected SingletonBinding (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		}

		[global::Android.Runtime.Register ("dagger/internal/Linker$ErrorHandler$1", DoNotGenerateAcw=true)]
		public partial class ErrorHandler1 : global::Java.Lang.Object, global::Dagger.Internal.Linker.IErrorHandler {

			/// <summary>
			/// Separate cache for Linker$ErrorHandler$1, independent of the outer Linker class
			/// handle.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("dagger/internal/Linker$ErrorHandler$1", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ErrorHandler1); }
			}

			static Delegate cb_handleErrors_Ljava_util_List_;
#pragma warning disable 0169
			/// <summary>
			/// Creates the wrapped delegate on the first request and returns that same instance
			/// afterwards. The static field keeps it referenced for as long as Java may call
			/// through it.
			/// </summary>
			static Delegate GetHandleErrors_Ljava_util_List_Handler ()
			{
				if (cb_handleErrors_Ljava_util_List_ == null)
					cb_handleErrors_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_HandleErrors_Ljava_util_List_);
				return cb_handleErrors_Ljava_util_List_;
			}

			/// <summary>
			/// Entry point when Java calls handleErrors. The this and list handles belong to the
			/// caller's JNI frame, so they are wrapped with DoNotTransfer. Dispatch then goes
			/// through the virtual HandleErrors, so a managed override runs.
			/// </summary>
			static void n_HandleErrors_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Dagger.Internal.Linker.ErrorHandler1 __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker.ErrorHandler1> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.IList<string> p0 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.HandleErrors (p0);
			}
#pragma warning restore 0169

			static IntPtr id_handleErrors_Ljava_util_List_;
			[Register ("handleErrors", "(Ljava/util/List;)V", "GetHandleErrors_Ljava_util_List_Handler")]
			public virtual unsafe void HandleErrors (global::System.Collections.Generic.IList<string> p0)
			{
				if (id_handleErrors_Ljava_util_List_ == IntPtr.Zero)
					id_handleErrors_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "handleErrors", "(Ljava/util/List;)V");
				// Converts the managed list into a new Java local reference. The finally block
				// deletes it.
				IntPtr native_p0 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p0);
				try {
					JValue* __args = stackalloc JValue [1];
					__args [0] = new JValue (native_p0);
					// If the runtime type is exactly ErrorHandler1, a normal virtual Java call is
					// made. If it is a managed subclass, the Java implementation is called
					// nonvirtually instead. That way a subclass calling base.HandleErrors does not
					// bounce back through Java into its own override.
					if (GetType () == ThresholdType)
						JNIEnv.CallVoidMethod (Handle, id_handleErrors_Ljava_util_List_, __args);
					else
						JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "handleErrors", "(Ljava/util/List;)V"), __args);
				} finally {
					// Runs even when the Java call throws, so the temporary list reference is
					// always released.
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}

			protected ErrorHandler1 (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			/// <summary>
			/// Reads the static NULL field of the ErrorHandler interface through ErrorHandler1's
			/// class handle. The field ID is cached on the first read.
			/// </summary>
			public static class InterfaceConsts {

				static IntPtr NULL_jfieldId;

				// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/interface[@name='Linker$ErrorHandler']/field[@name='NULL']"
				[Register ("NULL")]
				public static global::Dagger.Internal.Linker.IErrorHandler Null {
					get {
						if (NULL_jfieldId == IntPtr.Zero)
							NULL_jfieldId = JNIEnv.GetStaticFieldID (ErrorHandler1.class_ref, "NULL", "Ldagger/internal/Linker$ErrorHandler;");
						IntPtr __ret = JNIEnv.GetStaticObjectField (ErrorHandler1.class_ref, NULL_jfieldId);
						// The returned local reference is handed to the managed wrapper, which
						// takes it over.
						return global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker.IErrorHandler> (__ret, JniHandleOwnership.TransferLocalRef);
					}
				}
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='dagger.internal']/interface[@name='Linker$ErrorHandler']"
		[global::Android.Runtime.Register ("dagger/internal/Linker$ErrorHandler", DoNotGenerateAcw=true)]
		internal partial class IErrorHandlerInvoker : global::Java.Lang.Object, IErrorHandler {

			/// <summary>
			/// Per-instance global reference to the runtime class of the wrapped Java object. The
			/// constructor creates it and Dispose releases it.
			/// </summary>
			IntPtr class_ref;

			public static IErrorHandler GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IErrorHandler> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				// Validate runs before the base constructor. A handle whose object does not
				// implement Linker$ErrorHandler therefore throws InvalidCastException before any
				// wrapper exists.
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "dagger.internal.Linker.ErrorHandler"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
			 	// Zeroing after the delete means a second Dispose does not free the same global
			 	// reference twice.
			 	if (this.class_ref != IntPtr.Zero)
			 		JNIEnv.DeleteGlobalRef (this.class_ref);
			 	this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IErrorHandlerInvoker); }
			}

			/// <summary>
			/// The class reference from GetObjectClass is local and would die with the current JNI
			/// frame. It is promoted to a global reference, and the local one is freed right away.
			/// </summary>
			public IErrorHandlerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr c = JNIEnv.GetObjectClass (Handle);
				class_ref = JNIEnv.NewGlobalRef (c);
				JNIEnv.DeleteLocalRef (c);
			}

			/// <summary>
			/// Set when the type is initialized. Validate checks handles against it.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("dagger/internal/Linker$ErrorHandler");

#pragma warning disable 0169
			static Delegate cb_handleErrors_Ljava_util_List_;
			static Delegate GetHandleErrors_Ljava_util_List_Handler ()
			{
				if (cb_handleErrors_Ljava_util_List_ == null)
					cb_handleErrors_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_HandleErrors_Ljava_util_List_);
				return cb_handleErrors_Ljava_util_List_;
			}

			/// <summary>
			/// Same callback path as ErrorHandler1, but it dispatches through the interface to
			/// whatever managed object the handle maps to.
			/// </summary>
			static void n_HandleErrors_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
			{
				global::Dagger.Internal.Linker.IErrorHandler __this = global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker.IErrorHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.Collections.Generic.IList<string> p0 = global::Android.Runtime.JavaList<string>.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.HandleErrors (p0);
			}
#pragma warning restore 0169

			/// <summary>
			/// An instance field rather than a static one, because the ID is looked up on this
			/// object's own class_ref, which can differ between instances.
			/// </summary>
			IntPtr id_handleErrors_Ljava_util_List_;
			public unsafe void HandleErrors (global::System.Collections.Generic.IList<string> p0)
			{
				if (id_handleErrors_Ljava_util_List_ == IntPtr.Zero)
					id_handleErrors_Ljava_util_List_ = JNIEnv.GetMethodID (class_ref, "handleErrors", "(Ljava/util/List;)V");
				IntPtr native_p0 = global::Android.Runtime.JavaList<string>.ToLocalJniHandle (p0);
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				// Unlike ErrorHandler1, this always makes a plain virtual call, because the
				// invoker only stands for objects implemented in Java.
				JNIEnv.CallVoidMethod (Handle, id_handleErrors_Ljava_util_List_, __args);
				JNIEnv.DeleteLocalRef (native_p0);
			}

		}

		/// <summary>
		/// Abstract with a private constructor, so it can never be instantiated. It only carries
		/// the obsolete marker pointing to ErrorHandler.
		/// </summary>
		[global::System.Obsolete ("Use the 'ErrorHandler' type. This type will be removed in a future release.")]
		public abstract class ErrorHandlerConsts : global::Dagger.Internal.Linker.ErrorHandler {
			private ErrorHandlerConsts () {}

		}
		// Metadata.xml XPath class reference: path="/api/package[@name='dagger.internal']/class[@name='Linker$ErrorHandler']/field[@name='NULL']"
		[global::Android.Runtime.Register ("dagger/internal/Linker$ErrorHandler")]
			public abstract class ErrorHandler {
			// Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Linker$ErrorHandler']/field[@name='NULL']"
			[Register ("NULL")]
			public static global::Dagger.Internal.Linker.IErrorHandler Null {
				// Same lookup as InterfaceConsts.Null, but it reads NULL from the
				// Linker$ErrorHandler class itself. The value is cached in this class's own field
				// ID.
				get {
					if (NULL_jfieldId == IntPtr.Zero)
						NULL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "NULL", "Ldagger/internal/Linker$ErrorHandler;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, NULL_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Dagger.Internal.Linker.IErrorHandler> (__ret, JniHandleOwnership.TransferLocalRef);
				}
			}
			// End Metadata.xml XPath field reference: path="/api/package[@name='dagger.internal']/class[@name='Linker$ErrorHandler']/field[@name='NULL']"
			static IntPtr class_ref = JNIEnv.FindClass ("dagger/internal/Linker$ErrorHandler");

			/// <summary>
			/// The internal constructor stops code outside this assembly from deriving from the
			/// type. It only serves as a holder for the static Null property.
			/// </summary>
			internal ErrorHandler () {}

			/// <summary>
			/// Cached field ID for NULL, zero until the first read of Null.
			/// </summary>
			private static IntPtr NULL_jfieldId;

		}
	}
}
