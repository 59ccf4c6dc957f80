// Binding of com.zenteza.publisher.ZentezaPub, the Zenteza publisher SDK (rewarded video ads). Its
// calls go to the Java class through JNIEnv.
using System;
using Android.Runtime;

namespace Com.Zenteza.Publisher
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']"
	[global::Android.Runtime.Register ("com/zenteza/publisher/ZentezaPub", DoNotGenerateAcw=true)]
	public partial class ZentezaPub : global::Java.Lang.Object {

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/zenteza/publisher/ZentezaPub", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (ZentezaPub); }
		}

		protected ZentezaPub (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_getInstance;
		/// <summary>
		/// The SDK's one object; the same Java instance on every call.
		/// </summary>
		public static unsafe global::Com.Zenteza.Publisher.ZentezaPub Instance {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='getInstance' and count(parameter)=0]"
			[Register ("getInstance", "()Lcom/zenteza/publisher/ZentezaPub;", "GetGetInstanceHandler")]
			get {
				if (id_getInstance == IntPtr.Zero)
					id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/zenteza/publisher/ZentezaPub;");
				try {
					return global::Java.Lang.Object.GetObject<global::Com.Zenteza.Publisher.ZentezaPub> (JNIEnv.CallStaticObjectMethod (class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static IntPtr id_isAdPlayable;
		/// <summary>
		/// True only while an ad is downloaded and ready to play.
		/// </summary>
		public virtual unsafe bool IsAdPlayable {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='isAdPlayable' and count(parameter)=0]"
			[Register ("isAdPlayable", "()Z", "GetIsAdPlayableHandler")]
			get {
				if (id_isAdPlayable == IntPtr.Zero)
					id_isAdPlayable = JNIEnv.GetMethodID (class_ref, "isAdPlayable", "()Z");
				try {
					return JNIEnv.CallBooleanMethod (Handle, id_isAdPlayable);
				} finally {
				}
			}
		}

		static IntPtr id_init_Landroid_content_Context_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='init' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[Register ("init", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public virtual unsafe void Init (global::Android.Content.Context p0, string p1)
		{
			if (id_init_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_init_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "init", "(Landroid/content/Context;Ljava/lang/String;)V");
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue* __args = stackalloc JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod (Handle, id_init_Landroid_content_Context_Ljava_lang_String_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static IntPtr id_setEventListeners_arrayLcom_zenteza_publisher_EventListener_;
		/// <summary>
		/// Replaces the listeners that the SDK reports to with these.
		/// </summary>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='setEventListeners' and count(parameter)=1 and parameter[1][@type='com.zenteza.publisher.EventListener...']]"
		[Register ("setEventListeners", "([Lcom/zenteza/publisher/EventListener;)V", "")]
		public virtual unsafe void SetEventListeners (params global::Com.Zenteza.Publisher.IEventListener[] p0)
		{
			if (id_setEventListeners_arrayLcom_zenteza_publisher_EventListener_ == IntPtr.Zero)
				id_setEventListeners_arrayLcom_zenteza_publisher_EventListener_ = JNIEnv.GetMethodID (class_ref, "setEventListeners", "([Lcom/zenteza/publisher/EventListener;)V");
			IntPtr native_p0 = global::Android.Runtime.JavaArray<global::Com.Zenteza.Publisher.IEventListener>.ToLocalJniHandle (p0);
			try {
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (native_p0);
				JNIEnv.CallVoidMethod (Handle, id_setEventListeners_arrayLcom_zenteza_publisher_EventListener_, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		static IntPtr id_playAd;
		/// <summary>
		/// Plays the ready ad; with none ready, nothing is shown.
		/// </summary>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='playAd' and count(parameter)=0]"
		[Register ("playAd", "()V", "")]
		public virtual unsafe void PlayAd ()
		{
			if (id_playAd == IntPtr.Zero)
				id_playAd = JNIEnv.GetMethodID (class_ref, "playAd", "()V");
			try {
				JNIEnv.CallVoidMethod (Handle, id_playAd);
			} finally {
			}
		}

		static IntPtr id_onResume;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='onResume' and count(parameter)=0]"
		[Register ("onResume", "()V", "")]
		public virtual unsafe void OnResume ()
		{
			if (id_onResume == IntPtr.Zero)
				id_onResume = JNIEnv.GetMethodID (class_ref, "onResume", "()V");
			try {
				JNIEnv.CallVoidMethod (Handle, id_onResume);
			} finally {
			}
		}

		static IntPtr id_onPause;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.zenteza.publisher']/class[@name='ZentezaPub']/method[@name='onPause' and count(parameter)=0]"
		[Register ("onPause", "()V", "")]
		public virtual unsafe void OnPause ()
		{
			if (id_onPause == IntPtr.Zero)
				id_onPause = JNIEnv.GetMethodID (class_ref, "onPause", "()V");
			try {
				JNIEnv.CallVoidMethod (Handle, id_onPause);
			} finally {
			}
		}
	}
}
