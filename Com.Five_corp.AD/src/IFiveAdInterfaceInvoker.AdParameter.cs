/*
 * Reads the Java object's ad-parameter string through JNI. n_GetAdParameter serves the reverse
 * path, letting a Java caller reach the managed AdParameter getter.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
    internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
    {
        static Delegate? cb_getAdParameter;
        IntPtr id_getAdParameter;

        public string? AdParameter
        {
            get
            {
                // The method ID is looked up on the object's own class the first time it is needed
                // and then cached per instance. Zero means it has not been resolved yet.
                if (id_getAdParameter == IntPtr.Zero)
                    id_getAdParameter = JNIEnv.GetMethodID(class_ref, "getAdParameter", "()Ljava/lang/String;");
                // TransferLocalRef lets GetString release the returned local reference once the
                // text is copied.
                return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getAdParameter), JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetAdParameterHandler()
        {
            if (cb_getAdParameter is null)
                cb_getAdParameter = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetAdParameter);
            return cb_getAdParameter;
        }

        static IntPtr n_GetAdParameter(IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            return JNIEnv.NewString(__this.AdParameter);
        }
    }
}
