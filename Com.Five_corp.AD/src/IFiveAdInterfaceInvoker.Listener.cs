/*
 * Gets and replaces the ad's listener across the JNI boundary. Reading wraps the returned Java
 * listener in a managed IFiveAdListener peer. Writing passes the listener's own Java handle, so
 * the Java side receives that same object. The n_ methods handle the reverse direction, turning
 * Java calls into reads and writes of the managed Listener property.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker
	{

		static Delegate? cb_getListener;
		static Delegate? cb_setListener_Lcom_five_corp_ad_FiveAdListener_;
		IntPtr id_getListener;
		IntPtr id_setListener_Lcom_five_corp_ad_FiveAdListener_;

		public unsafe global::Com.Five_corp.AD.IFiveAdListener? Listener
		{
			get
			{
				if (id_getListener == IntPtr.Zero)
					id_getListener = JNIEnv.GetMethodID(class_ref, "getListener", "()Lcom/five_corp/ad/FiveAdListener;");
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener>(JNIEnv.CallObjectMethod(Handle, id_getListener), JniHandleOwnership.TransferLocalRef);
			}
			set
			{
				if (id_setListener_Lcom_five_corp_ad_FiveAdListener_ == IntPtr.Zero)
					id_setListener_Lcom_five_corp_ad_FiveAdListener_ = JNIEnv.GetMethodID(class_ref, "setListener", "(Lcom/five_corp/ad/FiveAdListener;)V");
				JValue* __args = stackalloc JValue[1];
				// A null listener becomes a Java null. Any other value must derive from
				// Java.Lang.Object, because the cast used to reach Handle throws
				// InvalidCastException otherwise.
				__args[0] = new JValue(value == null ? IntPtr.Zero : ((global::Java.Lang.Object)value).Handle);
				JNIEnv.CallVoidMethod(Handle, id_setListener_Lcom_five_corp_ad_FiveAdListener_, __args);
			}
		}

		static Delegate GetGetListenerHandler()
		{
			if (cb_getListener is null)
				cb_getListener = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetListener);
			return cb_getListener;
		}

		static IntPtr n_GetListener(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The managed listener is converted to a fresh local reference, which becomes the JNI
			// return value.
			return JNIEnv.ToLocalJniHandle(__this.Listener);
		}

		static Delegate GetSetListener_Lcom_five_corp_ad_FiveAdListener_Handler()
		{
			if (cb_setListener_Lcom_five_corp_ad_FiveAdListener_ is null)
				cb_setListener_Lcom_five_corp_ad_FiveAdListener_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_V)n_SetListener_Lcom_five_corp_ad_FiveAdListener_);
			return cb_setListener_Lcom_five_corp_ad_FiveAdListener_;
		}

		static void n_SetListener_Lcom_five_corp_ad_FiveAdListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The argument's reference belongs to the Java caller, so DoNotTransfer wraps it
			// without taking ownership.
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener>(native_p0, JniHandleOwnership.DoNotTransfer)!;
			__this.Listener = p0!;
		}
	}
}
