/*
 * Managed peer of a bound Java IntProperty class. class_ref finds the JNI class once and keeps its
 * handle in java_class_handle. ThresholdClass and ThresholdType report that class and this type to
 * the runtime. The protected constructor adopts an existing Java reference with the ownership it
 * is given.
 */
using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Util {
    /// <summary>
    /// Binds the Java class com.nineoldandroids.util.IntProperty; Java objects of it are wrapped
    /// through IntPropertyInvoker.
    /// </summary>
    [global::Android.Runtime.Register ("com/nineoldandroids/util/IntProperty", DoNotGenerateAcw=true)]
    public abstract class IntProperty : global::Java.Lang.Object {
        internal static IntPtr java_class_handle;
        internal static IntPtr class_ref {
            get {
                return JNIEnv.FindClass ("com/nineoldandroids/util/IntProperty", ref java_class_handle);
            }
        }

        protected override IntPtr ThresholdClass {
            get { return class_ref; }
        }

        protected override Type ThresholdType {
            get { return typeof (IntProperty); }
        }

        protected IntProperty (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }
    }
}
