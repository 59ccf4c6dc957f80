/*
 * Managed peer of a bound Java FloatProperty class. class_ref looks up the JNI class and caches
 * its handle in java_class_handle. ThresholdClass and ThresholdType hand that class and this type
 * to the runtime when it wraps Java objects. The protected constructor wraps an existing Java
 * reference under the given ownership.
 */
using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Util {
    /// <summary>
    /// Binds the Java class com.nineoldandroids.util.FloatProperty; Java objects of it are wrapped
    /// through FloatPropertyInvoker.
    /// </summary>
    [global::Android.Runtime.Register ("com/nineoldandroids/util/FloatProperty", DoNotGenerateAcw=true)]
    public abstract class FloatProperty : global::Java.Lang.Object {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/nineoldandroids/util/FloatProperty", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (FloatProperty); }
        }

        protected FloatProperty (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }
}
