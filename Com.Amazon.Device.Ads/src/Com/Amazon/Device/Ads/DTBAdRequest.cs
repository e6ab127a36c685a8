/*
 * Exposes a Java ad-request class to C# through JNI, in both directions. Each Java method gets a
 * virtual C# member that finds the method in the shared _members table by a name-and-signature
 * string and invokes it on this object's Java handle. Along the way it turns strings, arrays, maps
 * and callbacks into JNI references and releases any local ones in finally blocks. Each method
 * also gets a static n_ entry point and a lazily built delegate, named in its Register attribute,
 * through which Java calls reach a managed subclass's override. A constructor must create the Java
 * object and bind its handle before any other member is used.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBAdRequest", DoNotGenerateAcw=true)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage ("Class Signature", "ApiDesignGuidelinesXmlCommentSchemaCheck", Justification = "<Pending>")]
	public class DTBAdRequest : global::Java.Lang.Object, global::Com.Amazon.Device.Ads.IDTBAdLoader {
		/// <summary>
		/// Shared JNI lookup table pairing the Java class with this managed type. Every member
		/// below resolves its Java method through it from strings such as "stop.()V", so a string
		/// that no longer matches the Java signature fails when the call is made, not at build
		/// time.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/DTBAdRequest", typeof (DTBAdRequest));

		/// <summary>
		/// Raw JNI handle of the Java class, the same value ThresholdClass returns, for code in
		/// this assembly that needs the class reference itself.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Gives the base Java.Lang.Object the same table, so the base machinery and this wrapper
		/// agree on which Java class the instance belongs to.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark the level of the hierarchy this wrapper binds. The
		/// virtual-invoke helpers compare the runtime type with it. For an exact DTBAdRequest they
		/// make a normal virtual Java call. For a managed subclass they call the Java
		/// implementation non-virtually, so an override that calls its base member reaches the Java
		/// code instead of looping back into itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists. The transfer value says whether this wrapper
		/// takes over the passed reference and later frees it, or leaves it with the caller.
		/// </summary>
		protected DTBAdRequest (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

			/// <summary>A simple parameter-less constructor for use by subclasses.</summary>
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/constructor[@name='DTBAdRequest' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe DTBAdRequest () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero handle here means the Java object already exists and this managed peer is
			// being attached to it, so no second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniObjectReference o;
				// The runtime type is passed, not DTBAdRequest, so a managed subclass gets its own
				// Java peer class. StartCreateInstance, SetHandle and FinishCreateInstance must
				// run in this order: SetHandle takes over the local reference returned by the
				// first call, and the handle has to be bound to this wrapper before construction
				// finishes.
				o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

			/// <summary>A constructor for use by subclasses when constructing a new instance of the class.</summary>
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/constructor[@name='DTBAdRequest' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		[System.Diagnostics.CodeAnalysis.SuppressMessage ("Style", "IDE0060:Remove unused parameter", Justification = "Required to satisfy the 'Activator.CreateInstance (type, ...)' call in 'Java.Lang.Object{T}.New()'.")]
		public unsafe DTBAdRequest (global::Android.Content.Context context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the parameterless constructor: an existing handle means the
			// Java object was already built.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// One JNI argument slot on the stack. A null context is passed as a zero handle,
				// which is JNI's null reference.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				JniObjectReference o;
				// The signature string selects the Java constructor that takes a Context, and it
				// must match the argument slot filled above.
				o = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", ((object) this).GetType (), __args);
				SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Only the raw handle sits in the argument slot. This keeps the managed Context
				// wrapper reachable until the JNI call has returned, so the collector cannot
				// finalize it and release that handle during the call.
				GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Caches the delegate so JNINativeWrapper builds it only on first request. Each Java
		/// method below has one such field.
		/// </summary>
		static Delegate? cb_getFullyQuaifiedMoPUBClassName;
#pragma warning disable 0169
		/// <summary>
		/// Named by the third argument of the Register attribute on FullyQuaifiedMoPUBClassName.
		/// The runtime calls it to obtain the function that Java invokes when a managed subclass
		/// overrides that member.
		/// </summary>
		static Delegate GetGetFullyQuaifiedMoPUBClassNameHandler ()
		{
			if (cb_getFullyQuaifiedMoPUBClassName is null)
				cb_getFullyQuaifiedMoPUBClassName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFullyQuaifiedMoPUBClassName);
			return cb_getFullyQuaifiedMoPUBClassName;
		}

		/// <summary>
		/// Entry point for Java calls into a managed override; jnienv and native__this are raw JNI
		/// values. DoNotTransfer is used because the this reference belongs to the calling JNI
		/// frame, not to the wrapper.
		/// </summary>
		static IntPtr n_GetFullyQuaifiedMoPUBClassName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewString hands the override's result back to Java as a new local reference, which
			// the JVM releases along with the native frame.
			return JNIEnv.NewString (__this.FullyQuaifiedMoPUBClassName);
		}
#pragma warning restore 0169

		/// <summary>
		/// Reads the value by calling the Java getter on this object, so an override in a managed
		/// subclass replaces what both C# and Java callers see.
		/// </summary>
		protected virtual unsafe string FullyQuaifiedMoPUBClassName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='getFullyQuaifiedMoPUBClassName' and count(parameter)=0]"
			[Register ("getFullyQuaifiedMoPUBClassName", "()Ljava/lang/String;", "GetGetFullyQuaifiedMoPUBClassNameHandler")]
			get {
				try {
					JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getFullyQuaifiedMoPUBClassName.()Ljava/lang/String;", this, null);
					// TransferLocalRef lets GetString free the returned local reference after
					// reading the text, so no reference is left over per call.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
		}

		static Delegate? cb_isServerless;
#pragma warning disable 0169
		static Delegate GetIsServerlessHandler ()
		{
			if (cb_isServerless is null)
				cb_isServerless = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsServerless);
			return cb_isServerless;
		}

		/// <summary>
		/// Same bridge pattern as above. A Java boolean maps straight to bool, so nothing needs
		/// converting or releasing.
		/// </summary>
		static bool n_IsServerless (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsServerless;
		}
#pragma warning restore 0169

		protected virtual unsafe bool IsServerless {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='isServerless' and count(parameter)=0]"
			[Register ("isServerless", "()Z", "GetIsServerlessHandler")]
			get {
				try {
					// Primitive results come back by value, so unlike the string getters there is
					// no JNI reference to release.
					var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isServerless.()Z", this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate? cb_getRefreshDuration;
#pragma warning disable 0169
		static Delegate GetGetRefreshDurationHandler ()
		{
			if (cb_getRefreshDuration is null)
				cb_getRefreshDuration = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetRefreshDuration);
			return cb_getRefreshDuration;
		}

		static int n_GetRefreshDuration (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.RefreshDuration;
		}
#pragma warning restore 0169

		/// <summary>
		/// Whatever int the Java getter returns is passed through unchanged; this wrapper adds no
		/// unit conversion or range check.
		/// </summary>
		public virtual unsafe int RefreshDuration {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='getRefreshDuration' and count(parameter)=0]"
			[Register ("getRefreshDuration", "()I", "GetGetRefreshDurationHandler")]
			get {
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("getRefreshDuration.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate? cb_getSlotGroupName;
#pragma warning disable 0169
		static Delegate GetGetSlotGroupNameHandler ()
		{
			if (cb_getSlotGroupName is null)
				cb_getSlotGroupName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSlotGroupName);
			return cb_getSlotGroupName;
		}

		static IntPtr n_GetSlotGroupName (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the override's string into a new Java string for the caller, as the other
			// string bridge does.
			return JNIEnv.NewString (__this.SlotGroupName);
		}
#pragma warning restore 0169

		public virtual unsafe string SlotGroupName {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='getSlotGroupName' and count(parameter)=0]"
			[Register ("getSlotGroupName", "()Ljava/lang/String;", "GetGetSlotGroupNameHandler")]
			get {
				try {
					// Same call-then-convert sequence as FullyQuaifiedMoPUBClassName.
					JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getSlotGroupName.()Ljava/lang/String;", this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				} finally {
				}
			}
		}

		static Delegate? cb_addGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_;
#pragma warning disable 0169
		static Delegate GetAddGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_Handler ()
		{
			if (cb_addGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_ is null)
				cb_addGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_AddGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_);
			return cb_addGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_;
		}

		/// <summary>
		/// Builds managed views of both Java arguments before dispatching to the override: the map
		/// through JavaDictionary, the preferences through GetObject. Neither takes ownership of
		/// the caller's references.
		/// </summary>
		static void n_AddGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_ (IntPtr jnienv, IntPtr native__this, IntPtr native__params, IntPtr native_preferences)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var @params = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (native__params, JniHandleOwnership.DoNotTransfer)!;
			var preferences = global::Java.Lang.Object.GetObject<global::Android.Content.ISharedPreferences> (native_preferences, JniHandleOwnership.DoNotTransfer)!;
			__this.AddGDPRParametersFromPreferences (@params, preferences);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='addGDPRParametersFromPreferences' and count(parameter)=2 and parameter[1][@type='java.util.Map'] and parameter[2][@type='android.content.SharedPreferences']]"
		[Register ("addGDPRParametersFromPreferences", "(Ljava/util/Map;Landroid/content/SharedPreferences;)V", "GetAddGDPRParametersFromPreferences_Ljava_util_Map_Landroid_content_SharedPreferences_Handler")]
		protected virtual unsafe void AddGDPRParametersFromPreferences (System.Collections.Generic.IDictionary<string, global::Java.Lang.Object>? @params, global::Android.Content.ISharedPreferences? preferences)
		{
			// The dictionary is turned into a local Java Map reference before the try block, so
			// the finally block can always delete it, even when the Java call throws.
			IntPtr native_params = Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (@params);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_params);
				// The preferences object is already a Java peer, so its existing handle is passed
				// directly; zero stands for null.
				__args [1] = new JniArgumentValue ((preferences == null) ? IntPtr.Zero : ((global::Java.Lang.Object) preferences).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("addGDPRParametersFromPreferences.(Ljava/util/Map;Landroid/content/SharedPreferences;)V", this, __args);
			} finally {
				// Frees only the local reference made for the map. The preferences handle belongs
				// to its own wrapper and is left alone.
				JNIEnv.DeleteLocalRef (native_params);
				// Both managed wrappers stay reachable until the JNI call has returned.
				GC.KeepAlive (@params);
				GC.KeepAlive (preferences);
			}
		}

		static Delegate? cb_defineMraid;
#pragma warning disable 0169
		static Delegate GetDefineMraidHandler ()
		{
			if (cb_defineMraid is null)
				cb_defineMraid = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_DefineMraid);
			return cb_defineMraid;
		}

		/// <summary>
		/// Bridge for a Java method with no arguments and no result: only the this pointer has to
		/// be turned into a managed object.
		/// </summary>
		static void n_DefineMraid (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.DefineMraid ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='defineMraid' and count(parameter)=0]"
		[Register ("defineMraid", "()V", "GetDefineMraidHandler")]
		protected virtual unsafe void DefineMraid ()
		{
			try {
				// No arguments, so null is passed for the argument array.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("defineMraid.()V", this, null);
			} finally {
			}
		}

		static Delegate? cb_dfpCandidateList;
#pragma warning disable 0169
		static Delegate GetDfpCandidateListHandler ()
		{
			if (cb_dfpCandidateList is null)
				cb_dfpCandidateList = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_DfpCandidateList);
			return cb_dfpCandidateList;
		}

		static IntPtr n_DfpCandidateList (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewArray builds a Java String[] from the override's managed result and returns its
			// reference to the Java caller.
			return JNIEnv.NewArray (__this.DfpCandidateList ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='dfpCandidateList' and count(parameter)=0]"
		[Register ("dfpCandidateList", "()[Ljava/lang/String;", "GetDfpCandidateListHandler")]
		protected virtual unsafe string[]? DfpCandidateList ()
		{
			try {
				JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("dfpCandidateList.()[Ljava/lang/String;", this, null);
				// GetArray builds a managed string[] from the returned Java array. Because of
				// TransferLocalRef, it also frees the returned reference.
				return (string[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
			}
		}

		static Delegate? cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_;
#pragma warning disable 0169
		static Delegate GetLoadAd_Lcom_amazon_device_ads_DTBAdCallback_Handler ()
		{
			if (cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ is null)
				cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LoadAd_Lcom_amazon_device_ads_DTBAdCallback_);
			return cb_loadAd_Lcom_amazon_device_ads_DTBAdCallback_;
		}

		static void n_LoadAd_Lcom_amazon_device_ads_DTBAdCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The callback arrives as a Java reference and is wrapped as IDTBAdCallback without
			// taking ownership. If that Java object already has a managed peer, GetObject returns
			// the existing one.
			var callback = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdCallback> (native__callback, JniHandleOwnership.DoNotTransfer)!;
			__this.LoadAd (callback);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='loadAd' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdCallback']]"
		[Register ("loadAd", "(Lcom/amazon/device/ads/DTBAdCallback;)V", "GetLoadAd_Lcom_amazon_device_ads_DTBAdCallback_Handler")]
		public virtual unsafe void LoadAd (global::Com.Amazon.Device.Ads.IDTBAdCallback? callback)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The cast to Java.Lang.Object requires the callback implementation to derive from
				// it; otherwise an InvalidCastException is thrown before any Java call. A null
				// callback is passed as a zero handle.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("loadAd.(Lcom/amazon/device/ads/DTBAdCallback;)V", this, __args);
			} finally {
				// Keeps the callback's managed wrapper alive for the whole JNI call.
				GC.KeepAlive (callback);
			}
		}

		static Delegate? cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_;
#pragma warning disable 0169
		static Delegate GetLoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_Handler ()
		{
			if (cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ is null)
				cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_LoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_);
			return cb_loadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_;
		}

		static void n_LoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_ (IntPtr jnienv, IntPtr native__this, IntPtr native__callback)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var callback = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.IDTBAdCallback> (native__callback, JniHandleOwnership.DoNotTransfer)!;
			// Same dispatch as the LoadAd bridge; only the target method differs.
			__this.LoadSmartBanner (callback);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='loadSmartBanner' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdCallback']]"
		[Register ("loadSmartBanner", "(Lcom/amazon/device/ads/DTBAdCallback;)V", "GetLoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_Handler")]
		public virtual unsafe void LoadSmartBanner (global::Com.Amazon.Device.Ads.IDTBAdCallback? callback)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Argument handling matches LoadAd, and only the Java method name and signature
				// string differ.
				__args [0] = new JniArgumentValue ((callback == null) ? IntPtr.Zero : ((global::Java.Lang.Object) callback).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("loadSmartBanner.(Lcom/amazon/device/ads/DTBAdCallback;)V", this, __args);
			} finally {
				GC.KeepAlive (callback);
			}
		}

		static Delegate? cb_onRequestFormed_Ljava_util_HashMap_;
#pragma warning disable 0169
		static Delegate GetOnRequestFormed_Ljava_util_HashMap_Handler ()
		{
			if (cb_onRequestFormed_Ljava_util_HashMap_ is null)
				cb_onRequestFormed_Ljava_util_HashMap_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_OnRequestFormed_Ljava_util_HashMap_);
			return cb_onRequestFormed_Ljava_util_HashMap_;
		}

		static void n_OnRequestFormed_Ljava_util_HashMap_ (IntPtr jnienv, IntPtr native__this, IntPtr native__params)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Wraps the incoming Java map as an IDictionary for the override, without taking over
			// the caller's reference.
			var @params = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.FromJniHandle (native__params, JniHandleOwnership.DoNotTransfer)!;
			__this.OnRequestFormed (@params);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='onRequestFormed' and count(parameter)=1 and parameter[1][@type='java.util.HashMap']]"
		[Register ("onRequestFormed", "(Ljava/util/HashMap;)V", "GetOnRequestFormed_Ljava_util_HashMap_Handler")]
		protected virtual unsafe void OnRequestFormed (global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object>? @params)
		{
			// Converted before the try block so the finally block can always delete the local
			// reference, as in AddGDPRParametersFromPreferences.
			IntPtr native_params = Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (@params);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_params);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("onRequestFormed.(Ljava/util/HashMap;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_params);
				GC.KeepAlive (@params);
			}
		}

		static Delegate? cb_pauseAutoRefresh;
#pragma warning disable 0169
		static Delegate GetPauseAutoRefreshHandler ()
		{
			if (cb_pauseAutoRefresh is null)
				cb_pauseAutoRefresh = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_PauseAutoRefresh);
			return cb_pauseAutoRefresh;
		}

		static void n_PauseAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Only the this pointer is converted, since the Java method takes no arguments.
			__this.PauseAutoRefresh ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='pauseAutoRefresh' and count(parameter)=0]"
		[Register ("pauseAutoRefresh", "()V", "GetPauseAutoRefreshHandler")]
		public virtual unsafe void PauseAutoRefresh ()
		{
			try {
				// Calls the Java method with no argument array. Any Java exception it raises
				// surfaces from this call as a managed exception.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("pauseAutoRefresh.()V", this, null);
			} finally {
			}
		}

		static Delegate? cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetPutCustomTarget_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ is null)
				cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_PutCustomTarget_Ljava_lang_String_Ljava_lang_String_);
			return cb_putCustomTarget_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Reads both Java strings into managed strings. DoNotTransfer leaves the caller's
		/// references untouched.
		/// </summary>
		static void n_PutCustomTarget_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_key, IntPtr native_value)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var key = JNIEnv.GetString (native_key, JniHandleOwnership.DoNotTransfer)!;
			var value = JNIEnv.GetString (native_value, JniHandleOwnership.DoNotTransfer)!;
			__this.PutCustomTarget (key, value);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='putCustomTarget' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("putCustomTarget", "(Ljava/lang/String;Ljava/lang/String;)V", "GetPutCustomTarget_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe void PutCustomTarget (string? key, string? value)
		{
			// Both Java strings are created before the try block so both can be deleted in
			// finally. A null key or value becomes a zero handle, which is Java null.
			IntPtr native_key = JNIEnv.NewString (key);
			IntPtr native_value = JNIEnv.NewString (value);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_key);
				__args [1] = new JniArgumentValue (native_value);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("putCustomTarget.(Ljava/lang/String;Ljava/lang/String;)V", this, __args);
			} finally {
				// Managed strings have no Java peer, so there is nothing to keep alive; deleting
				// the two local references is the whole cleanup.
				JNIEnv.DeleteLocalRef (native_key);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		static Delegate? cb_resumeAutoRefresh;
#pragma warning disable 0169
		static Delegate GetResumeAutoRefreshHandler ()
		{
			if (cb_resumeAutoRefresh is null)
				cb_resumeAutoRefresh = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ResumeAutoRefresh);
			return cb_resumeAutoRefresh;
		}

		static void n_ResumeAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Same no-argument dispatch as PauseAutoRefresh.
			__this.ResumeAutoRefresh ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='resumeAutoRefresh' and count(parameter)=0]"
		[Register ("resumeAutoRefresh", "()V", "GetResumeAutoRefreshHandler")]
		public virtual unsafe void ResumeAutoRefresh ()
		{
			try {
				// Counterpart of PauseAutoRefresh, invoked the same way with no arguments.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("resumeAutoRefresh.()V", this, null);
			} finally {
			}
		}

		/// <summary>
		/// Backs the parameterless Java setAutoRefresh. The int overload below has its own field
		/// and handler, because JNI tells overloads apart only by signature: ()V here, (I)V there.
		/// </summary>
		static Delegate? cb_setAutoRefresh;
#pragma warning disable 0169
		static Delegate GetSetAutoRefreshHandler ()
		{
			if (cb_setAutoRefresh is null)
				cb_setAutoRefresh = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_SetAutoRefresh);
			return cb_setAutoRefresh;
		}

		static void n_SetAutoRefresh (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetAutoRefresh ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='setAutoRefresh' and count(parameter)=0]"
		[Register ("setAutoRefresh", "()V", "GetSetAutoRefreshHandler")]
		public virtual unsafe void SetAutoRefresh ()
		{
			try {
				// The ()V signature in this string is what selects the parameterless overload
				// rather than the int one.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setAutoRefresh.()V", this, null);
			} finally {
			}
		}

		static Delegate? cb_setAutoRefresh_I;
#pragma warning disable 0169
		static Delegate GetSetAutoRefresh_IHandler ()
		{
			if (cb_setAutoRefresh_I is null)
				cb_setAutoRefresh_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetAutoRefresh_I);
			return cb_setAutoRefresh_I;
		}

		/// <summary>
		/// The seconds value arrives as a plain JNI int and needs no conversion.
		/// </summary>
		static void n_SetAutoRefresh_I (IntPtr jnienv, IntPtr native__this, int seconds)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			__this.SetAutoRefresh (seconds);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='setAutoRefresh' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setAutoRefresh", "(I)V", "GetSetAutoRefresh_IHandler")]
		public virtual unsafe void SetAutoRefresh (int seconds)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Passed by value. This wrapper does no range check of its own on seconds.
				__args [0] = new JniArgumentValue (seconds);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setAutoRefresh.(I)V", this, __args);
			} finally {
			}
		}

		static Delegate? cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_;
#pragma warning disable 0169
		static Delegate GetSetSizes_arrayLcom_amazon_device_ads_DTBAdSize_Handler ()
		{
			if (cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ is null)
				cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSizes_arrayLcom_amazon_device_ads_DTBAdSize_);
			return cb_setSizes_arrayLcom_amazon_device_ads_DTBAdSize_;
		}

		/// <summary>
		/// Builds a managed DTBAdSize[] from the Java array, wrapping each element as a peer,
		/// before calling the override.
		/// </summary>
		static void n_SetSizes_arrayLcom_amazon_device_ads_DTBAdSize_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sizes)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var sizes = (global::Com.Amazon.Device.Ads.DTBAdSize[]?) JNIEnv.GetArray (native_sizes, JniHandleOwnership.DoNotTransfer, typeof (global::Com.Amazon.Device.Ads.DTBAdSize));
			__this.SetSizes (sizes);
			// Writes the managed array's elements back into the Java array, so element
			// replacements made by the override reach the Java caller. A null array has nothing to
			// copy.
			if (sizes != null)
				JNIEnv.CopyArray (sizes, native_sizes);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='setSizes' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdSize...']]"
		[Register ("setSizes", "([Lcom/amazon/device/ads/DTBAdSize;)V", "GetSetSizes_arrayLcom_amazon_device_ads_DTBAdSize_Handler")]
		public virtual unsafe void SetSizes (params global::Com.Amazon.Device.Ads.DTBAdSize[]? sizes)
		{
			// The params modifier lets callers write SetSizes(a, b), which produces a two-element
			// array. NewArray turns that array into a local Java DTBAdSize[] reference.
			IntPtr native_sizes = JNIEnv.NewArray (sizes);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_sizes);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setSizes.([Lcom/amazon/device/ads/DTBAdSize;)V", this, __args);
			} finally {
				if (sizes != null) {
					// Copies the Java array back into the caller's array after the call, so
					// element changes made on the Java side show up in C#. The local reference is
					// deleted only after that copy.
					JNIEnv.CopyArray (native_sizes, sizes);
					JNIEnv.DeleteLocalRef (native_sizes);
				}
				// Keeps the managed array and its element wrappers reachable until the JNI call
				// has finished.
				GC.KeepAlive (sizes);
			}
		}

		static Delegate? cb_setSlotGroup_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetSlotGroup_Ljava_lang_String_Handler ()
		{
			if (cb_setSlotGroup_Ljava_lang_String_ is null)
				cb_setSlotGroup_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSlotGroup_Ljava_lang_String_);
			return cb_setSlotGroup_Ljava_lang_String_;
		}

		static void n_SetSlotGroup_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_name)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Converts the Java string argument to a managed string, leaving the caller's
			// reference untouched.
			var name = JNIEnv.GetString (native_name, JniHandleOwnership.DoNotTransfer)!;
			__this.SetSlotGroup (name);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='setSlotGroup' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("setSlotGroup", "(Ljava/lang/String;)V", "GetSetSlotGroup_Ljava_lang_String_Handler")]
		public virtual unsafe void SetSlotGroup (string? name)
		{
			// Same string handling as PutCustomTarget, with a single argument.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				_members.InstanceMethods.InvokeVirtualVoidMethod ("setSlotGroup.(Ljava/lang/String;)V", this, __args);
			} finally {
				// The local reference is always freed, including when the Java call throws.
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		static Delegate? cb_stop;
#pragma warning disable 0169
		static Delegate GetStopHandler ()
		{
			if (cb_stop is null)
				cb_stop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Stop);
			return cb_stop;
		}

		static void n_Stop (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Dispatches Java's stop call to the managed override, with only the this pointer
			// converted.
			__this.Stop ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdRequest']/method[@name='stop' and count(parameter)=0]"
		[Register ("stop", "()V", "GetStopHandler")]
		public virtual unsafe void Stop ()
		{
			try {
				// Like the other no-argument calls, this passes no argument array. Any exception
				// thrown in Java surfaces from this call.
				_members.InstanceMethods.InvokeVirtualVoidMethod ("stop.()V", this, null);
			} finally {
			}
		}

	}
}
