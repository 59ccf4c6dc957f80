/*
 * Managed invoker that lets a Java com/nineoldandroids/util/FloatProperty instance be used through
 * the managed FloatProperty type.
 */
using System;
using Android.Runtime;

namespace Com.Nineoldandroids.Util {
    [global::Android.Runtime.Register ("com/nineoldandroids/util/FloatProperty", DoNotGenerateAcw=true)]
    internal class FloatPropertyInvoker : Com.Nineoldandroids.Util.FloatProperty {
        static IntPtr id_setValue_Ljava_lang_Object_F;
        static IntPtr id_get_Ljava_lang_Object_;
        /// <summary>
        /// Wraps an existing Java object handle; transfer sets how ownership of that reference
        /// passes to this wrapper.
        /// </summary>
        public FloatPropertyInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}
        protected override Type ThresholdType {
            get { return typeof (FloatPropertyInvoker); }
        }
    }
}
