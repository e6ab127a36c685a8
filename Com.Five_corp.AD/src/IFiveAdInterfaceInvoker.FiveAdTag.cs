/*
 * Gets and sets the ad's tag string on the Java object. Each direction keeps its own cached method
 * ID and its own static callback delegate. Getter and setter are therefore each resolved
 * separately, the first time each one is used.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD
{
	internal partial class IFiveAdInterfaceInvoker : global::Java.Lang.Object, IFiveAdInterface
	{
		static Delegate? cb_getFiveAdTag;
		static Delegate? cb_setFiveAdTag_Ljava_lang_String_;
		IntPtr id_getFiveAdTag;
		IntPtr id_setFiveAdTag_Ljava_lang_String_;

		public unsafe string? FiveAdTag
		{
			get
			{
				if (id_getFiveAdTag == IntPtr.Zero)
					id_getFiveAdTag = JNIEnv.GetMethodID(class_ref, "getFiveAdTag", "()Ljava/lang/String;");
				return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getFiveAdTag), JniHandleOwnership.TransferLocalRef);
			}
			set
			{
				if (id_setFiveAdTag_Ljava_lang_String_ == IntPtr.Zero)
					id_setFiveAdTag_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "setFiveAdTag", "(Ljava/lang/String;)V");
				// The managed string is copied into a new Java string, and this setter owns that
				// string's local reference.
				IntPtr native_value = JNIEnv.NewString(value);
				JValue* __args = stackalloc JValue[1];
				__args[0] = new JValue(native_value);
				JNIEnv.CallVoidMethod(Handle, id_setFiveAdTag_Ljava_lang_String_, __args);
				// The reference is freed right after the call, so repeated sets do not build up
				// local references in the current JNI frame.
				JNIEnv.DeleteLocalRef(native_value);
			}
		}

		static Delegate GetGetFiveAdTagHandler()
		{
			if (cb_getFiveAdTag is null)
				cb_getFiveAdTag = JNINativeWrapper.CreateDelegate((_JniMarshal_PP_L)n_GetFiveAdTag);
			return cb_getFiveAdTag;
		}

		static IntPtr n_GetFiveAdTag(IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.NewString(__this.FiveAdTag);
		}

		static Delegate GetSetFiveAdTag_Ljava_lang_String_Handler()
		{
			if (cb_setFiveAdTag_Ljava_lang_String_ is null)
				cb_setFiveAdTag_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPL_V)n_SetFiveAdTag_Ljava_lang_String_);
			return cb_setFiveAdTag_Ljava_lang_String_;
		}

		/// <summary>
		/// Called from Java with the new tag. The incoming string reference belongs to the caller,
		/// hence DoNotTransfer, and its text is copied before it is assigned to the managed
		/// property.
		/// </summary>
		static void n_SetFiveAdTag_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface>(jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString(native_p0, JniHandleOwnership.DoNotTransfer);
			__this.FiveAdTag = p0!;
		}
	}
}
