/*
 * Wraps the Java class com/amazon/device/ads/DTBAdSize so that managed code can read an ad slot's
 * width, height, ad type, slot UUID and publisher settings, and can create new instances. Each
 * property getter forwards to the matching Java method through the shared _members table. The
 * paired static n_* callbacks, whose delegates are built lazily and cached in static fields, let
 * Java call back into a managed subclass that overrides a property. Each constructor allocates the
 * Java object, binds this peer to its handle, and only then runs the Java constructor.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads
{
	/// <summary>
	/// Represents an ad size using width, height and slot name.
	/// </summary>
	/// <remarks>
	/// <para>Represents an ad size with width, height, ad type and slot UUID.</para>
	/// <para>We recommend that you use the createBannerAdSize, createMRECAdSize,
	///     or createLeaderboardAdSize factory methods when requesting a DTBAdSize because a wrong combination of
	///     width and height could lead to revenue loss.</para>
	/// </remarks>
	[global::Android.Runtime.Register("com/amazon/device/ads/DTBAdSize", DoNotGenerateAcw = true)]
	public class DTBAdSize : global::Java.Lang.Object
	{
		/// <summary>
		/// Binds this managed type to the Java class name; the JNI calls, class_ref and the
		/// threshold properties below all resolve through this single static table.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers("com/amazon/device/ads/DTBAdSize", typeof (DTBAdSize));

		/// <summary>
		/// Handle of the Java class itself rather than of an instance; `new` hides the base class's
		/// member of the same name.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// Reports the Java class this binding was generated for, taken from the same peer table as
		/// class_ref.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// Reports the managed type this binding was generated for, paired with ThresholdClass
		/// above.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java reference that already exists; transfer says whether this peer takes
		/// ownership of that reference or only borrows it.
		/// </summary>
		protected DTBAdSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Delegate for Java's getDTBAdType callback, created on first request and reused
		/// afterwards.
		/// </summary>
		static Delegate? cb_getDTBAdType;
#pragma warning disable 0169
		/// <summary>
		/// Named as the third argument of the Register attribute on DTBAdType, so the runtime calls
		/// it to get the delegate it registers for getDTBAdType.
		/// </summary>
		static Delegate GetGetDTBAdTypeHandler ()
		{
			if (cb_getDTBAdType == null)
				cb_getDTBAdType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDTBAdType);
			return cb_getDTBAdType;
		}
		/// <summary>
		/// Java-to-managed entry point: finds the managed peer for the borrowed native__this
		/// without taking ownership, reads DTBAdType (possibly a subclass override), and returns a
		/// new local reference that Java receives.
		/// </summary>
		static IntPtr n_GetDTBAdType (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.DTBAdType);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Amazon.Device.Ads.AdType? DTBAdType {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='getDTBAdType' and count(parameter)=0]"
			[Register ("getDTBAdType", "()Lcom/amazon/device/ads/AdType;", "GetGetDTBAdTypeHandler")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getDTBAdType.()Lcom/amazon/device/ads/AdType;", this, null);
					// TransferLocalRef hands the local reference returned by the call to the
					// wrapper, so it is not left for the caller to free.
					return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.AdType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate? cb_getHeight;
#pragma warning disable 0169
		static Delegate GetGetHeightHandler ()
		{
			if (cb_getHeight == null)
				cb_getHeight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetHeight);
			return cb_getHeight;
		}
		/// <summary>
		/// Same callback pattern as n_GetDTBAdType, but an int crosses JNI directly, so no handle
		/// conversion is needed.
		/// </summary>
		static int n_GetHeight (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Height;
		}
#pragma warning restore 0169

		public virtual unsafe int Height {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='getHeight' and count(parameter)=0]"
			[Register ("getHeight", "()I", "GetGetHeightHandler")]
			get {
				try {
					int __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("getHeight.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate? cb_isInterstitialAd;
#pragma warning disable 0169
		static Delegate GetIsInterstitialAdHandler ()
		{
			if (cb_isInterstitialAd == null)
				cb_isInterstitialAd = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsInterstitialAd);
			return cb_isInterstitialAd;
		}
		/// <summary>
		/// Java-to-managed callback for isInterstitialAd; the bool returns to Java unchanged.
		/// </summary>
		static bool n_IsInterstitialAd (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.IsInterstitialAd;
		}
#pragma warning restore 0169

		public virtual unsafe bool IsInterstitialAd {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='isInterstitialAd' and count(parameter)=0]"
			[Register ("isInterstitialAd", "()Z", "GetIsInterstitialAdHandler")]
			get {
				try {
					bool __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod ("isInterstitialAd.()Z", this, null);
					return __rm;
				} finally {
				}
			}
		}

		static Delegate? cb_getPubSettings;
#pragma warning disable 0169
		static Delegate GetGetPubSettingsHandler ()
		{
			if (cb_getPubSettings == null)
				cb_getPubSettings = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPubSettings);
			return cb_getPubSettings;
		}
		/// <summary>
		/// Callback for Java's getPubSettings; the JSONObject from the managed property goes back
		/// to Java as a new local handle.
		/// </summary>
		static IntPtr n_GetPubSettings (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return JNIEnv.ToLocalJniHandle (__this.PubSettings);
		}
#pragma warning restore 0169

		static Delegate? cb_setPubSettings_Lorg_json_JSONObject_;
#pragma warning disable 0169
		static Delegate GetSetPubSettings_Lorg_json_JSONObject_Handler ()
		{
			if (cb_setPubSettings_Lorg_json_JSONObject_ == null)
				cb_setPubSettings_Lorg_json_JSONObject_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetPubSettings_Lorg_json_JSONObject_);
			return cb_setPubSettings_Lorg_json_JSONObject_;
		}
		/// <summary>
		/// Both references come from Java and are only borrowed, hence DoNotTransfer for each;
		/// assigning the property then runs the managed setter, or a subclass override of it.
		/// </summary>
		static void n_SetPubSettings_Lorg_json_JSONObject_ (IntPtr jnienv, IntPtr native__this, IntPtr native_pubSettings)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			var pubSettings = global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (native_pubSettings, JniHandleOwnership.DoNotTransfer);
			__this.PubSettings = pubSettings;
		}
#pragma warning restore 0169

		/// <summary>
		/// Settings object attached to this size; the setter forwards to Java's setPubSettings and
		/// the getter to getPubSettings.
		/// </summary>
		public virtual unsafe global::Org.Json.JSONObject? PubSettings {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='getPubSettings' and count(parameter)=0]"
			[Register ("getPubSettings", "()Lorg/json/JSONObject;", "GetGetPubSettingsHandler")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getPubSettings.()Lorg/json/JSONObject;", this, null);
					return global::Java.Lang.Object.GetObject<global::Org.Json.JSONObject> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='setPubSettings' and count(parameter)=1 and parameter[1][@type='org.json.JSONObject']]"
			[Register ("setPubSettings", "(Lorg/json/JSONObject;)V", "GetSetPubSettings_Lorg_json_JSONObject_Handler")] set {
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					// A null value is sent as a zero handle, so Java receives null.
					__args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setPubSettings.(Lorg/json/JSONObject;)V", this, __args);
				} finally {
					// Keeps value reachable until the JNI call has returned, so the handle read
					// from it stays valid during the call.
					global::System.GC.KeepAlive (value);
				}
			}
		}

		static Delegate? cb_getSlotUUID;
#pragma warning disable 0169
		static Delegate GetGetSlotUUIDHandler ()
		{
			if (cb_getSlotUUID == null)
				cb_getSlotUUID = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSlotUUID);
			return cb_getSlotUUID;
		}
		static IntPtr n_GetSlotUUID (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// NewString builds a Java string from the managed SlotUUID and returns it to Java as a
			// local reference.
			return JNIEnv.NewString (__this.SlotUUID);
		}
#pragma warning restore 0169

		/// <summary>
		/// Gets the slot UUID.
		/// </summary>
		/// <remarks>
		/// <para>Gets the slot UUID.</para>
		/// </remarks>
		public virtual unsafe string? SlotUUID {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='getSlotUUID' and count(parameter)=0]"
			[Register ("getSlotUUID", "()Ljava/lang/String;", "GetGetSlotUUIDHandler")]
			get {
				try {
					global::Java.Interop.JniObjectReference __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("getSlotUUID.()Ljava/lang/String;", this, null);
					// GetString converts the Java string to a managed one and frees the local
					// reference it was given.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate? cb_getWidth;
#pragma warning disable 0169
		static Delegate GetGetWidthHandler ()
		{
			if (cb_getWidth == null)
				cb_getWidth = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetWidth);
			return cb_getWidth;
		}
		/// <summary>
		/// Java-to-managed callback for getWidth, mirroring n_GetHeight.
		/// </summary>
		static int n_GetWidth (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBAdSize> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			return __this.Width;
		}
#pragma warning restore 0169

		public virtual unsafe int Width {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/method[@name='getWidth' and count(parameter)=0]"
			[Register ("getWidth", "()I", "GetGetWidthHandler")]
			get {
				try {
					int __rm = _members.InstanceMethods.InvokeVirtualInt32Method ("getWidth.()I", this, null);
					return __rm;
				} finally {
				}
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/constructor[@name='DTBAdSize' and count(parameter)=4 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='com.amazon.device.ads.AdType'] and parameter[4][@type='java.lang.String']]"
		[Register (".ctor", "(IILcom/amazon/device/ads/AdType;Ljava/lang/String;)V", "")]
		protected unsafe DTBAdSize (int width, int height, global::Com.Amazon.Device.Ads.AdType? adType, string? slotUUID) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Handle is nonzero here only if a Java instance was already attached to this peer
			// before the body ran; returning then keeps a second Java object from being created.
			if (Handle != IntPtr.Zero)
				return;

			// Local reference for the Java copy of slotUUID; the finally block deletes it whether
			// the construction succeeds or throws.
			IntPtr native_slotUUID = JNIEnv.NewString (slotUUID);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [4];
				__args [0] = new JniArgumentValue (width);
				__args [1] = new JniArgumentValue (height);
				__args [2] = new JniArgumentValue (adType == null ? IntPtr.Zero : ((global::Java.Lang.Object) adType).Handle);
				__args [3] = new JniArgumentValue (native_slotUUID);
				// Passing this.GetType() lets the Java instance be allocated for the actual
				// runtime type, which matters when a managed subclass is being constructed.
				global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(IILcom/amazon/device/ads/AdType;Ljava/lang/String;)V", this.GetType (), __args);
				// The peer is bound to the new handle before FinishCreateInstance runs the Java
				// constructor, so any callback into an overridden property during that constructor
				// can find this managed object.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(IILcom/amazon/device/ads/AdType;Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_slotUUID);
				// Keeps adType alive until after the Java constructor, since only its raw handle
				// was placed in the argument array.
				global::System.GC.KeepAlive (adType);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/constructor[@name='DTBAdSize' and count(parameter)=5 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='com.amazon.device.ads.AdType'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='org.json.JSONObject']]"
		[Register (".ctor", "(IILcom/amazon/device/ads/AdType;Ljava/lang/String;Lorg/json/JSONObject;)V", "")]
		protected unsafe DTBAdSize (int width, int height, global::Com.Amazon.Device.Ads.AdType? adType, string? slotUUID, global::Org.Json.JSONObject? pubSettings) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same sequence as the four-argument constructor, with pubSettings passed as a fifth
			// argument; like adType, a null value is sent as a zero handle.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_slotUUID = JNIEnv.NewString (slotUUID);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [5];
				__args [0] = new JniArgumentValue (width);
				__args [1] = new JniArgumentValue (height);
				__args [2] = new JniArgumentValue (adType == null ? IntPtr.Zero : ((global::Java.Lang.Object) adType).Handle);
				__args [3] = new JniArgumentValue (native_slotUUID);
				__args [4] = new JniArgumentValue (pubSettings == null ? IntPtr.Zero : ((global::Java.Lang.Object) pubSettings).Handle);
				global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(IILcom/amazon/device/ads/AdType;Ljava/lang/String;Lorg/json/JSONObject;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(IILcom/amazon/device/ads/AdType;Ljava/lang/String;Lorg/json/JSONObject;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_slotUUID);
				global::System.GC.KeepAlive (adType);
				// pubSettings is held alive for the same reason as adType: only its handle sits in
				// the argument array.
				global::System.GC.KeepAlive (pubSettings);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBAdSize']/constructor[@name='DTBAdSize' and count(parameter)=3 and parameter[1][@type='int'] and parameter[2][@type='int'] and parameter[3][@type='java.lang.String']]"
		[Register (".ctor", "(IILjava/lang/String;)V", "")]
		public unsafe DTBAdSize (int width, int height, string? slotUUID) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The only public constructor; it passes no ad type and no settings, so any defaults
			// for them come from the Java class.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_slotUUID = JNIEnv.NewString (slotUUID);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [3];
				__args [0] = new JniArgumentValue (width);
				__args [1] = new JniArgumentValue (height);
				__args [2] = new JniArgumentValue (native_slotUUID);
				global::Java.Interop.JniObjectReference __r = _members.InstanceMethods.StartCreateInstance ("(IILjava/lang/String;)V", this.GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(IILjava/lang/String;)V", this, __args);
			} finally {
				// Only the string needs freeing here, because width and height are passed by
				// value.
				JNIEnv.DeleteLocalRef (native_slotUUID);
			}
		}
	}
}
