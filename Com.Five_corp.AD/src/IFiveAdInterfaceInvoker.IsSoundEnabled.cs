/*
 * Asks the Java object whether sound is on. The primitive jboolean comes back directly, so no
 * reference handling is needed. n_IsSoundEnabled lets Java calls reach the managed property.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
    internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
    {
        static Delegate? cb_isSoundEnabled;
        IntPtr id_isSoundEnabled;

        public bool IsSoundEnabled
        {
            get
            {
                if (id_isSoundEnabled == IntPtr.Zero)
                    id_isSoundEnabled = JNIEnv.GetMethodID(class_ref, "isSoundEnabled", "()Z");
                return JNIEnv.CallBooleanMethod(Handle, id_isSoundEnabled);
            }
        }

        /// <summary>
        /// The delegate is built once and kept in a static field, so every instance shares it.
        /// </summary>
        static Delegate GetIsSoundEnabledHandler()
        {
            if (cb_isSoundEnabled is null)
                cb_isSoundEnabled = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_Z)n_IsSoundEnabled);
            return cb_isSoundEnabled;
        }

        static bool n_IsSoundEnabled(IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer looks up the managed peer without taking over the caller's reference.
            var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
            return __this.IsSoundEnabled;
        }
    }
}
