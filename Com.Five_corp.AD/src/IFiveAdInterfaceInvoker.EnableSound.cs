/*
 * Forwards a sound on/off flag to the Java enableSound method. Through n_EnableSound_Z, Java calls
 * to enableSound reach the managed EnableSound.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker
	{

		static Delegate? cb_enableSound_Z;
		IntPtr id_enableSound_Z;

		public unsafe void EnableSound(bool p0)
		{
			if (id_enableSound_Z == IntPtr.Zero)
				id_enableSound_Z = JNIEnv.GetMethodID(class_ref, "enableSound", "(Z)V");
			// A single-slot argument array on the stack carries the boolean as a jboolean,
			// matching the "(Z)V" signature.
			JValue* __args = stackalloc JValue[1];
			__args[0] = new JValue(p0);
			JNIEnv.CallVoidMethod(Handle, id_enableSound_Z, __args);
		}

		static Delegate GetEnableSound_ZHandler()
		{
			if (cb_enableSound_Z is null)
				cb_enableSound_Z = JNINativeWrapper.CreateDelegate((_JniMarshal_PPZ_V)n_EnableSound_Z);
			return cb_enableSound_Z;
		}

		static void n_EnableSound_Z(IntPtr jnienv, IntPtr native__this, bool p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.EnableSound(p0);
		}
	}
}
