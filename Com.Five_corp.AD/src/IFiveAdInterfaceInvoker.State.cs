/*
 * Reads the ad's current FiveAdState as a managed wrapper around the Java state object. n_GetState
 * answers Java requests by handing back a local reference to the managed State value.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
	{
		static Delegate? cb_getState;
		IntPtr id_getState;

		public global::Com.Five_corp.AD.FiveAdState? State
		{
			get
			{
				if (id_getState == IntPtr.Zero)
					id_getState = JNIEnv.GetMethodID(class_ref, "getState", "()Lcom/five_corp/ad/FiveAdState;");
				// Ownership of the returned local reference passes to GetObject. It wraps the
				// object, or returns null for a Java null.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdState>(JNIEnv.CallObjectMethod(Handle, id_getState), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetStateHandler()
		{
			if (cb_getState is null)
				cb_getState = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetState);
			return cb_getState;
		}

		static IntPtr n_GetState(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle(__this.State);
		}
	}
}
