/*
 * Fetches the ad's creative type as a managed peer of the Java CreativeType object.
 * n_GetCreativeType serves the opposite direction, from Java into the managed property.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
	{
		static Delegate? cb_getCreativeType;
		IntPtr id_getCreativeType;

		public global::Com.Five_corp.AD.CreativeType? CreativeType
		{
			get
			{
				if (id_getCreativeType == IntPtr.Zero)
					id_getCreativeType = JNIEnv.GetMethodID(class_ref, "getCreativeType", "()Lcom/five_corp/ad/CreativeType;");
				// GetObject takes ownership of the call's local reference. A Java null yields a
				// null result.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.CreativeType>(JNIEnv.CallObjectMethod(Handle, id_getCreativeType), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetCreativeTypeHandler()
		{
			if (cb_getCreativeType is null)
				cb_getCreativeType = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetCreativeType);
			return cb_getCreativeType;
		}

		static IntPtr n_GetCreativeType(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle turns the managed value back into a new local reference, which the
			// Java caller receives.
			return JNIEnv.ToLocalJniHandle(__this.CreativeType);
		}
	}
}
