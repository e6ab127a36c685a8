/*
 * Wraps a Java object that implements the com/amazon/device/ads/DTBAdLoader interface so managed
 * code can call it through IDTBAdLoader. It also supplies the static callbacks the runtime uses
 * when Java calls that interface on a managed implementation. Construction checks the handle's
 * class, then keeps a global reference to the object's concrete Java class in class_ref. Each
 * outgoing call looks up its JNI method ID against that class on first use, caches it in a
 * per-instance field, packs arguments into a stack-allocated JValue buffer, and frees the local
 * references it created. The incoming path runs the other way: a cached cb_ delegate wraps an n_
 * method, which finds the managed peer for the Java this pointer, converts the arguments and
 * forwards to the interface member.
 */
using Android.Runtime;
using System;


namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']"
	[Register ("com/amazon/device/ads/DTBAdLoader", DoNotGenerateAcw=true)]
	internal class IDTBAdLoaderInvoker : global::Java.Lang.Object, IDTBAdLoader {
		/// <summary>
		/// Shared peer metadata for the Java interface type; java_class_ref, JniPeerMembers and
		/// ThresholdType all read from it.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/DTBAdLoader", typeof (IDTBAdLoaderInvoker));

		/// <summary>
		/// Class reference of the interface itself, used by Validate for the instance-of check;
		/// method lookups go through the per-instance class_ref instead.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Returns the per-instance class_ref rather than the interface class held by _members.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Global reference to the wrapped object's concrete Java class, set in the constructor and
		/// cleared in Dispose. Every GetMethodID call in this class looks methods up against it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Hides the base GetObject to return the typed interface; transfer says whether the
		/// wrapper takes over the given JNI reference.
		/// </summary>
		public static new IDTBAdLoader? GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return global::Java.Lang.Object.GetObject<IDTBAdLoader> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so a handle whose object does not
		/// implement DTBAdLoader is rejected before any wrapper state exists. For example, a handle
		/// to a java.lang.String throws InvalidCastException naming java.lang.String and
		/// com.amazon.device.ads.DTBAdLoader.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.amazon.device.ads.DTBAdLoader"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The zero check plus the reset below mean a second Dispose does not delete the global
			// reference again.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public IDTBAdLoaderInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which would die with the current JNI
			// frame. It is promoted to a global one that is kept in class_ref, and the local one
			// is then freed.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Created on first request and then reused; one delegate serves every instance because the
		/// n_ methods are static and find their target from native__this.
		/// </summary>
		static Delegate? cb_getSlotGroupName;
		/// <summary>
		/// Returns the delegate that the runtime binds as the native entry point for
		/// getSlotGroupName when Java calls a managed implementation.
		/// </summary>
		static Delegate GetGetSlotGroupNameHandler ()
		{
			if (cb_getSlotGroupName == null)
				cb_getSlotGroupName = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetSlotGroupName);
			return cb_getSlotGroupName;
		}

		static IntPtr n_GetSlotGroupName (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because native__this belongs to the Java caller, so the lookup must
			// neither take nor free it; the ! assumes a managed peer exists for the incoming this.
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewString builds a fresh Java string from the managed value, and that reference is
			// handed back to the Java caller as the return value.
			return JNIEnv.NewString (__this.SlotGroupName);
		}

		/// <summary>
		/// Method ID cache in which IntPtr.Zero means not yet looked up; each instance keeps its
		/// own because the lookup goes through its own class_ref.
		/// </summary>
		IntPtr id_getSlotGroupName;
		public string? SlotGroupName {
			get {
				if (id_getSlotGroupName == IntPtr.Zero)
					id_getSlotGroupName = JNIEnv.GetMethodID (class_ref, "getSlotGroupName", "()Ljava/lang/String;");
				// CallObjectMethod yields a local reference to the returned Java string;
				// TransferLocalRef lets GetString release it after copying, so no reference is
				// left over per call.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getSlotGroupName), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate? cb_setSlotGroup_Ljava_lang_String_;
		static Delegate GetSetSlotGroup_Ljava_lang_String_Handler ()
		{
			if (cb_setSlotGroup_Ljava_lang_String_ == null)
				cb_setSlotGroup_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSlotGroup_Ljava_lang_String_);
			return cb_setSlotGroup_Ljava_lang_String_;
		}

		static void n_SetSlotGroup_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The incoming string is borrowed with DoNotTransfer and copied into a managed string,
			// so the Java caller keeps ownership of native_p0.
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetSlotGroup (p0);
		}
#pragma warning restore 0169

		IntPtr id_setSlotGroup_Ljava_lang_String_;
		public unsafe void SetSlotGroup (string? p0)
		{
			if (id_setSlotGroup_Ljava_lang_String_ == IntPtr.Zero)
				id_setSlotGroup_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "setSlotGroup", "(Ljava/lang/String;)V");
			// NewString creates a local reference that must live through the call; it is deleted
			// right after CallVoidMethod returns.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod  (Handle, id_setSlotGroup_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
		}

#pragma warning disable 0169
		static Delegate? cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_;
		static Delegate GetLoadAd_Lcom_amazon_device_ads_DTBAdCallback_Handler ()
		{
			if (cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ == null)
				cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_LoadAd_Lcom_amazon_device_ads_DTBAdCallback_);
			return cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_;
		}

		static void n_LoadAd_Lcom_amazon_device_ads_DTBAdCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The callback argument is looked up without !, so a null from Java reaches LoadAd as
			// null, unlike the this lookup above.
			global::Com.Amazon.Device.Ads.IDTBAdCallback? p0 = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LoadAd (p0);
		}
#pragma warning restore 0169

		IntPtr id_loadAd_Lcom_amazon_device_ads_DTBAdCallback_;
		public unsafe void LoadAd (global::Com.Amazon.Device.Ads.IDTBAdCallback? p0)
		{
			if (id_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ == IntPtr.Zero)
				id_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ = JNIEnv.GetMethodID (class_ref, "loadAd", "(Lcom/amazon/device/ads/DTBAdCallback;)V");
			JValue* __args = stackalloc JValue [1];
			// The callback is packed from the managed peer itself, so no local reference is
			// created here and nothing is deleted after the call, unlike the string-taking
			// methods.
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_loadAd_Lcom_amazon_device_ads_DTBAdCallback_, __args);
		}

#pragma warning disable 0169
		static Delegate? cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_;
		static Delegate GetLoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_Handler ()
		{
			if (cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ == null)
				cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_LoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_);
			return cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_;
		}

		static void n_LoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			global::Com.Amazon.Device.Ads.IDTBAdCallback? p0 = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdCallback> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.LoadSmartBanner (p0);
		}
#pragma warning restore 0169

		IntPtr id_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_;
		/// <summary>
		/// Same shape as LoadAd but bound to loadSmartBanner, with its own cached method ID.
		/// </summary>
		public unsafe void LoadSmartBanner (global::Com.Amazon.Device.Ads.IDTBAdCallback? p0)
		{
			if (id_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ == IntPtr.Zero)
				id_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ = JNIEnv.GetMethodID (class_ref, "loadSmartBanner", "(Lcom/amazon/device/ads/DTBAdCallback;)V");
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_, __args);
		}

#pragma warning disable 0169
		static Delegate? cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_;
		static Delegate GetPutCustomTarget_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLL_V) n_PutCustomTarget_Ljava_lang_String_Ljava_lang_String_);
			return cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_;
		}

		static void n_PutCustomTarget_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			string? p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string? p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.PutCustomTarget (p0, p1);
		}
#pragma warning restore 0169

		IntPtr id_putCustomTarget_Ljava_lang_String_Ljava_lang_String_;
		/// <summary>
		/// Both strings are converted before the call and both local references are deleted after
		/// it. The two JValue slots follow Java parameter order, so p0 maps to the first String and
		/// p1 to the second.
		/// </summary>
		public unsafe void PutCustomTarget (string? p0, string? p1)
		{
			if (id_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "putCustomTarget", "(Ljava/lang/String;Ljava/lang/String;)V");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (native_p0);
			__args [1] = new JValue (native_p1);
			JNIEnv.CallVoidMethod  (Handle, id_putCustomTarget_Ljava_lang_String_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
		}

#pragma warning disable 0169
		static Delegate? cb_pauseAutoRefresh;
		static Delegate GetPauseAutoRefreshHandler ()
		{
			if (cb_pauseAutoRefresh == null)
				cb_pauseAutoRefresh = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_PauseAutoRefresh);
			return cb_pauseAutoRefresh;
		}

		static void n_PauseAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.PauseAutoRefresh ();
		}
#pragma warning restore 0169

		IntPtr id_pauseAutoRefresh;
		/// <summary>
		/// A no-argument void call passes no argument buffer, only the cached method ID.
		/// </summary>
		public unsafe void PauseAutoRefresh ()
		{
			if (id_pauseAutoRefresh == IntPtr.Zero)
				id_pauseAutoRefresh = JNIEnv.GetMethodID (class_ref, "pauseAutoRefresh", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_pauseAutoRefresh);
		}

#pragma warning disable 0169
		static Delegate? cb_resumeAutoRefresh;
		static Delegate GetResumeAutoRefreshHandler ()
		{
			if (cb_resumeAutoRefresh == null)
				cb_resumeAutoRefresh = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_ResumeAutoRefresh);
			return cb_resumeAutoRefresh;
		}

		static void n_ResumeAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.ResumeAutoRefresh ();
		}
#pragma warning restore 0169

		IntPtr id_resumeAutoRefresh;
		public unsafe void ResumeAutoRefresh ()
		{
			if (id_resumeAutoRefresh == IntPtr.Zero)
				id_resumeAutoRefresh = JNIEnv.GetMethodID (class_ref, "resumeAutoRefresh", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_resumeAutoRefresh);
		}

#pragma warning disable 0169
		static Delegate? cb_setAutoRefresh;
		static Delegate GetSetAutoRefreshHandler ()
		{
			if (cb_setAutoRefresh == null)
				cb_setAutoRefresh = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_SetAutoRefresh);
			return cb_setAutoRefresh;
		}

		static void n_SetAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetAutoRefresh ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Java has two overloads, setAutoRefresh() and setAutoRefresh(int), told apart only by the
		/// signatures ()V and (I)V. Each overload therefore keeps its own method ID field, and
		/// sharing one would call the wrong overload.
		/// </summary>
		IntPtr id_setAutoRefresh;
		public unsafe void SetAutoRefresh ()
		{
			if (id_setAutoRefresh == IntPtr.Zero)
				id_setAutoRefresh = JNIEnv.GetMethodID (class_ref, "setAutoRefresh", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_setAutoRefresh);
		}

#pragma warning disable 0169
		static Delegate? cb_setAutoRefresh_I;
		static Delegate GetSetAutoRefresh_IHandler ()
		{
			if (cb_setAutoRefresh_I == null)
				cb_setAutoRefresh_I = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPI_V) n_SetAutoRefresh_I);
			return cb_setAutoRefresh_I;
		}

		static void n_SetAutoRefresh_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetAutoRefresh (p0);
		}
#pragma warning restore 0169

		IntPtr id_setAutoRefresh_I;
		public unsafe void SetAutoRefresh (int p0)
		{
			if (id_setAutoRefresh_I == IntPtr.Zero)
				id_setAutoRefresh_I = JNIEnv.GetMethodID (class_ref, "setAutoRefresh", "(I)V");
			JValue* __args = stackalloc JValue [1];
			// An int is a primitive JNI value, so it goes into the JValue directly with no
			// reference to free afterwards.
			__args [0] = new JValue (p0);
			JNIEnv.CallVoidMethod  (Handle, id_setAutoRefresh_I, __args);
		}

#pragma warning disable 0169
		static Delegate? cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_;
		static Delegate GetSetSizes_arrayLcom_amazon_device_ads_DTBAdSize_Handler ()
		{
			if (cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ == null)
				cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_V) n_SetSizes_arrayLcom_amazon_device_ads_DTBAdSize_);
			return cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_;
		}

		static void n_SetSizes_arrayLcom_amazon_device_ads_DTBAdSize_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// GetArray builds a managed copy of the Java array; a null Java array gives null.
			global::Com.Amazon.Device.Ads.DTBAdSize[]? p0 = (global::Com.Amazon.Device.Ads.DTBAdSize[]?) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Com.Amazon.Device.Ads.DTBAdSize));
			__this.SetSizes (p0);
			// After the managed SetSizes returns, its array is copied back into native_p0 so the
			// Java caller sees any element changes; a null array skips this.
			if (p0 != null)
				JNIEnv.CopyArray (p0, native_p0);
		}
#pragma warning restore 0169

		IntPtr id_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_;
		public unsafe void SetSizes (params global::Com.Amazon.Device.Ads.DTBAdSize[]? p0)
		{
			if (id_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ == IntPtr.Zero)
				id_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ = JNIEnv.GetMethodID (class_ref, "setSizes", "([Lcom/amazon/device/ads/DTBAdSize;)V");
			// NewArray makes a new Java array holding the elements of p0, which is passed as the
			// single argument.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			JValue* __args = stackalloc JValue [1];
			__args [0] = new JValue (native_p0);
			JNIEnv.CallVoidMethod  (Handle, id_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_, __args);
			if (p0 != null) {
				// Copies the Java array's contents back into p0 so that changes Java made are
				// visible to the caller, then frees the local reference. Both steps happen only
				// when p0 is non-null.
				JNIEnv.CopyArray (native_p0, p0);
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

#pragma warning disable 0169
		static Delegate? cb_stop;
		static Delegate GetStopHandler ()
		{
			if (cb_stop == null)
				cb_stop = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_V) n_Stop);
			return cb_stop;
		}

		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Amazon.Device.Ads.IDTBAdLoader __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdLoader> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.Stop ();
		}
#pragma warning restore 0169

		IntPtr id_stop;
		public unsafe void Stop ()
		{
			if (id_stop == IntPtr.Zero)
				id_stop = JNIEnv.GetMethodID (class_ref, "stop", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_stop);
		}

	}
}
