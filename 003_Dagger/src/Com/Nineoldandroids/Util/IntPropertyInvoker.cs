/*
 * Managed invoker that lets a Java com/nineoldandroids/util/IntProperty instance be used through
 * the managed IntProperty type.
 */
using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Util {
    [global::Android.Runtime.Register ("com/nineoldandroids/util/IntProperty", DoNotGenerateAcw=true)]
    internal class IntPropertyInvoker : Com.Nineoldandroids.Util.IntProperty {
        static IntPtr id_setValue_Ljava_lang_Object_I;
        static IntPtr id_get_Ljava_lang_Object_;
        public IntPropertyInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}
        /// <summary>
        /// Reports this invoker as the managed type the binding compares against when deciding how
        /// to dispatch calls.
        /// </summary>
        protected override Type ThresholdType {
            get { return typeof (IntPropertyInvoker); }
        }
    }
}
