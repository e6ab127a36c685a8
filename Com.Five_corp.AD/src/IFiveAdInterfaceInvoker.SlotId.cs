/*
 * Reads the ad slot ID string from the Java object. n_GetSlotId lets Java callers read the managed
 * SlotId, returning a newly created Java string.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
	{
		static Delegate? cb_getSlotId;
		IntPtr id_getSlotId;

		public string? SlotId
		{
			get
			{
				if (id_getSlotId == IntPtr.Zero)
					id_getSlotId = JNIEnv.GetMethodID(class_ref, "getSlotId", "()Ljava/lang/String;");
				// GetString copies the characters and, with TransferLocalRef, releases the call's
				// local reference.
				return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getSlotId), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetSlotIdHandler()
		{
			if (cb_getSlotId is null)
				cb_getSlotId = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetSlotId);
			return cb_getSlotId;
		}

		static IntPtr n_GetSlotId(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString(__this.SlotId);
		}
	}
}
