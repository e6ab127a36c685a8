/*
 * Starts ad loading by calling the Java loadAd method with no arguments. n_LoadAd routes Java
 * calls of loadAd to the managed LoadAd.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker
	{

		static Delegate? cb_loadAd;
		IntPtr id_loadAd;

		public void LoadAd()
		{
			// The "()V" method ID is fetched from class_ref once per instance.
			if (id_loadAd == IntPtr.Zero)
				id_loadAd = JNIEnv.GetMethodID(class_ref, "loadAd", "()V");
			JNIEnv.CallVoidMethod(Handle, id_loadAd);
		}

		static Delegate GetLoadAdHandler()
		{
			if (cb_loadAd is null)
				cb_loadAd = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_V)n_LoadAd);
			return cb_loadAd;
		}

		static void n_LoadAd(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.LoadAd();
		}
	}
}
