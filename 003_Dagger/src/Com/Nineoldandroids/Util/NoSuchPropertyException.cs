/*
 * Binds the Java NoSuchPropertyException, a RuntimeException subclass, so it can surface in
 * managed code as a Java.Lang.RuntimeException.
 */
using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Util {

    [global::Android.Runtime.Register ("com/nineoldandroids/util/NoSuchPropertyException", DoNotGenerateAcw=true)]
    public class NoSuchPropertyException : Java.Lang.RuntimeException {
        internal static IntPtr java_class_handle;
        /// <summary>
        /// Resolves the Java class on first use and caches it in java_class_handle, so later reads
        /// skip the lookup.
        /// </summary>
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/nineoldandroids/util/NoSuchPropertyException", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (NoSuchPropertyException); }
        }

        /// <summary>
        /// Wraps an already existing Java exception object from its JNI reference.
        /// </summary>
        protected NoSuchPropertyException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        static IntPtr id_ctor_Ljava_lang_String_;
    }
}
