/*
 * Lets managed code call methods on a Java object that implements the
 * com/five_corp/ad/FiveAdListener interface, and lets Java call back into managed listener
 * objects. Each callback has two directions. An invoker method such as OnFiveAdLoad looks up and
 * caches a JNI method ID on the wrapped object's runtime class, packs its arguments into a JValue
 * array and calls into Java. A static n_ method turns raw JNI handles into managed peers and
 * forwards them to the managed listener; its delegate is built lazily and cached in a static cb_
 * field. The EventArgs classes at the end each hold the arguments of one callback.
 */
using System;
using Android.Runtime;

namespace Com.Five_corp.AD {
	/// <summary>
	/// Binds this managed type to the Java interface name. DoNotGenerateAcw is set because this
	/// class only wraps Java objects that already exist, so Java never needs a class of its own to
	/// instantiate it.
	/// </summary>
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdListener", DoNotGenerateAcw=true)]
	internal class IFiveAdListenerInvoker : global::Java.Lang.Object, global::Com.Five_corp.AD.IFiveAdListener {

		/// <summary>
		/// One table shared by every instance, keyed on the Java interface name. It supplies the
		/// interface class reference used by Validate and the managed peer type returned by
		/// ThresholdType.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAdListener", typeof (IFiveAdListenerInvoker));

		/// <summary>
		/// This is the interface class, not the object's concrete class, and only Validate uses it.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the per-instance class_ref, the concrete runtime class of the wrapped object,
		/// rather than the interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// A JNI global reference owned by this instance, created in the constructor and released
		/// in Dispose. Every method-ID lookup below uses it, so an invoker method called after
		/// Dispose would pass IntPtr.Zero as the class.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Resolves a raw handle to an IFiveAdListener, reusing an existing managed peer where the
		/// runtime has one. The transfer argument says whether the caller's reference is taken over
		/// or left with the caller.
		/// </summary>
		public static global::Com.Five_corp.AD.IFiveAdListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (handle, transfer);
		}

		/// <summary>
		/// It runs inside the base-constructor argument, so a handle whose object does not
		/// implement the Java interface throws InvalidCastException before any peer state exists.
		/// The message names the object's actual Java class.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
							JNIEnv.GetClassNameFromInstance (handle), "com.five_corp.ad.FiveAdListener"));
			return handle;
		}

		/// <summary>
		/// The class reference is freed before base.Dispose and then set to zero. A second Dispose
		/// therefore skips DeleteGlobalRef instead of freeing the same reference twice.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// GetObjectClass returns a local reference, which is only valid inside the current JNI
		/// frame. The constructor promotes it to a global reference so later calls on other frames
		/// can use it, then deletes the local one right away so it does not count against the
		/// frame's local-reference limit.
		/// </summary>
		public IFiveAdListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_class = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_class);
			JNIEnv.DeleteLocalRef (local_class);
		}

		/// <summary>
		/// Holds the wrapped delegate once it is created. Keeping it in a static field means it
		/// stays referenced, and so is not collected, for as long as native code may call through
		/// it.
		/// </summary>
		static Delegate cb_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate on first request only, wrapping n_OnFiveAdClick with
		/// JNINativeWrapper.CreateDelegate. The _JniMarshal_PPL_V cast fixes its shape as two
		/// pointers and one object reference returning void. Nothing in this file calls the getter
		/// or the callback directly.
		/// </summary>
		static Delegate GetOnFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// This is the entry point when Java calls onFiveAdClick on a managed implementation. Both
		/// handles are resolved with DoNotTransfer because the JNI caller still owns those
		/// references; the managed peers must not take them over or free them.
		/// </summary>
		static void n_OnFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdClick (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached per instance, because the ID comes from this instance's class_ref. It stays
		/// IntPtr.Zero until the first call looks it up.
		/// </summary>
		IntPtr id_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Calls onFiveAdClick on the wrapped Java object. A null p0 goes to Java as a null
		/// reference (IntPtr.Zero). Otherwise the handle of its Java peer is passed without
		/// creating a new reference.
		/// </summary>
		public unsafe void OnFiveAdClick (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			// Looked up against the concrete class with the exact JNI signature. One
			// FiveAdInterface argument and a void return must match the Java method, or the lookup
			// fails.
			if (id_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdClick", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			// stackalloc gives one JValue slot per Java parameter on the stack, so nothing is left
			// for the garbage collector and the slots are only valid during this call.
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Same caching pattern as the click delegate, for the close callback.
		/// </summary>
		static Delegate cb_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// When Java reports onFiveAdClose, the listener and its argument are resolved with
		/// DoNotTransfer and passed to the managed OnFiveAdClose.
		/// </summary>
		static void n_OnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdClose (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Sends the close notification to the wrapped Java object. The method ID is looked up once
		/// per instance and reused on later calls.
		/// </summary>
		public unsafe void OnFiveAdClose (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdClose", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the two-argument error callback.
		/// </summary>
		static Delegate cb_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_;
#pragma warning disable 0169
		/// <summary>
		/// It uses _JniMarshal_PPLL_V instead of _PPL_V because onFiveAdError takes two object
		/// references, the ad and the error code.
		/// </summary>
		static Delegate GetOnFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_Handler ()
		{
			if (cb_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_ == null)
				cb_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_OnFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_);
			return cb_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_;
		}

		/// <summary>
		/// native_p1 is resolved as a FiveAdListenerErrorCode peer, the managed counterpart of the
		/// Java nested type FiveAdListener$ErrorCode. Both handles stay owned by the JNI caller.
		/// </summary>
		static void n_OnFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			var p1 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdListenerErrorCode> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdError (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_;
		/// <summary>
		/// This two-argument invoker follows the same steps as the one-argument ones, but fills two
		/// JValue slots in the order the signature declares them.
		/// </summary>
		public unsafe void OnFiveAdError (global::Com.Five_corp.AD.IFiveAdInterface p0, global::Com.Five_corp.AD.FiveAdListenerErrorCode p1)
		{
			if (id_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_ == IntPtr.Zero)
				id_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_ = JNIEnv.GetMethodID (class_ref, "onFiveAdError", "(Lcom/five_corp/ad/FiveAdInterface;Lcom/five_corp/ad/FiveAdListener$ErrorCode;)V");
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			// A null error code is sent as a Java null, independently of whether p0 is null.
			__args [1] = new JValue (p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_, __args);
		}

		/// <summary>
		/// Cached delegate for the image-impression callback, created on first use.
		/// </summary>
		static Delegate cb_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Forwards Java's onFiveAdImpressionImage to the managed listener, with both references
		/// left owned by the caller.
		/// </summary>
		static void n_OnFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdImpressionImage (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Java-bound direction for the image impression: one argument, cached method ID, void
		/// call.
		/// </summary>
		public unsafe void OnFiveAdImpressionImage (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdImpressionImage", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the load callback.
		/// </summary>
		static Delegate cb_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Java reports a load through this method. The ad object is wrapped as an IFiveAdInterface
		/// peer before the managed OnFiveAdLoad runs.
		/// </summary>
		static void n_OnFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdLoad (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Calls onFiveAdLoad on the wrapped object. Because the ID is resolved on the object's
		/// concrete class, an overriding Java implementation is found.
		/// </summary>
		public unsafe void OnFiveAdLoad (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdLoad", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the pause callback.
		/// </summary>
		static Delegate cb_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Resolves the listener and ad handles without taking ownership and calls the managed
		/// OnFiveAdPause.
		/// </summary>
		static void n_OnFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdPause (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Pause notification toward Java. The lookup happens only while the cached ID is still
		/// zero.
		/// </summary>
		public unsafe void OnFiveAdPause (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdPause", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the recover callback.
		/// </summary>
		static Delegate cb_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Entry point for Java's onFiveAdRecover on a managed listener.
		/// </summary>
		static void n_OnFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdRecover (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Recover notification toward Java, built the same way as the other single-argument
		/// invokers.
		/// </summary>
		public unsafe void OnFiveAdRecover (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdRecover", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the replay callback.
		/// </summary>
		static Delegate cb_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Forwards Java's onFiveAdReplay. The ad handle remains the caller's reference throughout.
		/// </summary>
		static void n_OnFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdReplay (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Replay notification toward Java. A null ad is sent as a null reference.
		/// </summary>
		public unsafe void OnFiveAdReplay (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdReplay", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the resume callback.
		/// </summary>
		static Delegate cb_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Entry point for Java's onFiveAdResume, dispatching to the managed implementation.
		/// </summary>
		static void n_OnFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdResume (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Resume notification toward Java, using the per-instance cached method ID.
		/// </summary>
		public unsafe void OnFiveAdResume (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdResume", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the stall callback.
		/// </summary>
		static Delegate cb_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Forwards Java's onFiveAdStall to the managed listener.
		/// </summary>
		static void n_OnFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdStall (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Stall notification toward Java. The name and signature in GetMethodID must stay
		/// identical to the Java declaration.
		/// </summary>
		public unsafe void OnFiveAdStall (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdStall", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the start callback.
		/// </summary>
		static Delegate cb_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Entry point for Java's onFiveAdStart, with both handles resolved as non-owning peers.
		/// </summary>
		static void n_OnFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdStart (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// Start notification toward Java: one JValue slot, then a void call on the wrapped handle.
		/// </summary>
		public unsafe void OnFiveAdStart (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdStart", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

		/// <summary>
		/// Cached delegate for the view-through callback, the last callback in this class.
		/// </summary>
		static Delegate cb_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_;
#pragma warning disable 0169
		static Delegate GetOnFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_Handler ()
		{
			if (cb_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_ == null)
				cb_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_OnFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_);
			return cb_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_;
		}

		/// <summary>
		/// Forwards Java's onFiveAdViewThrough to the managed listener.
		/// </summary>
		static void n_OnFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			var p0 = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IFiveAdInterface> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.OnFiveAdViewThrough (p0);
		}
#pragma warning restore 0169

		IntPtr id_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_;
		/// <summary>
		/// View-through notification toward Java, built the same way as every single-argument
		/// invoker above.
		/// </summary>
		public unsafe void OnFiveAdViewThrough (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			if (id_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_ == IntPtr.Zero)
				id_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_ = JNIEnv.GetMethodID (class_ref, "onFiveAdViewThrough", "(Lcom/five_corp/ad/FiveAdInterface;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			JNIEnv.CallVoidMethod (Handle, id_onFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_, __args);
		}

	}

	/// <summary>
	/// Holds the ad argument of a click callback. The field is private and nothing in this file
	/// reads it.
	/// </summary>
	public class FiveAdClickEventArgs : global::System.EventArgs {
		public FiveAdClickEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a close callback in a private field.
	/// </summary>
	public class FiveAdCloseEventArgs : global::System.EventArgs {
		public FiveAdCloseEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds both arguments of an error callback, the ad and its FiveAdListenerErrorCode, in
	/// constructor order.
	/// </summary>
	public class FiveAdErrorEventArgs : global::System.EventArgs {
		public FiveAdErrorEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0, global::Com.Five_corp.AD.FiveAdListenerErrorCode p1)
		{
			this.p0 = p0;
			this.p1 = p1;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;

		global::Com.Five_corp.AD.FiveAdListenerErrorCode p1;
	}

	/// <summary>
	/// Holds the ad argument of an image-impression callback.
	/// </summary>
	public class FiveAdImpressionImageEventArgs : global::System.EventArgs {
		public FiveAdImpressionImageEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a load callback.
	/// </summary>
	public class FiveAdLoadEventArgs : global::System.EventArgs {
		public FiveAdLoadEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a pause callback.
	/// </summary>
	public class FiveAdPauseEventArgs : global::System.EventArgs {
		public FiveAdPauseEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a recover callback.
	/// </summary>
	public class FiveAdRecoverEventArgs : global::System.EventArgs {
		public FiveAdRecoverEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a replay callback.
	/// </summary>
	public class FiveAdReplayEventArgs : global::System.EventArgs {
		public FiveAdReplayEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a resume callback.
	/// </summary>
	public class FiveAdResumeEventArgs : global::System.EventArgs {
		public FiveAdResumeEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}

	/// <summary>
	/// Holds the ad argument of a stall callback, stored unchanged from the constructor.
	/// </summary>
	public class FiveAdStallEventArgs : global::System.EventArgs {
		public FiveAdStallEventArgs (global::Com.Five_corp.AD.IFiveAdInterface p0)
		{
			this.p0 = p0;
		}

		global::Com.Five_corp.AD.IFiveAdInterface p0;
	}
}
