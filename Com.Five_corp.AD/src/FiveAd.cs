/*
 * Binds an abstract Java class to C#, with calls going in both directions. Static members call
 * straight into Java, while instance members use Java virtual dispatch. The n_* callbacks let Java
 * call back into a managed subclass: each Get…Handler builds its callback delegate on first
 * request and caches it in a static field, and the handler's name in a Register attribute is how
 * the runtime finds it. When a Java object of this class reaches C# with no managed subclass,
 * FiveAdInvoker wraps it and forwards the abstract members back to Java.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD {
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAd", DoNotGenerateAcw=true)]
	public abstract class FiveAd : global::Java.Lang.Object {

		/// <summary>
		/// This table is shared by all of this class's static and instance calls. FiveAdInvoker
		/// keeps its own table bound to the same Java class name.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAd", typeof (FiveAd));

		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Cached callback delegate for Java calls to isSoundEnabled. It stays null until
		/// GetIsSoundEnabledHandler first runs.
		/// </summary>
		static Delegate cb_isSoundEnabled;
#pragma warning disable 0169
		static Delegate GetIsSoundEnabledHandler ()
		{
			// The delegate is built on the first request and the same instance is returned on
			// every later request.
			if (cb_isSoundEnabled == null)
				cb_isSoundEnabled = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_IsSoundEnabled);
			return cb_isSoundEnabled;
		}

		static bool n_IsSoundEnabled (IntPtr jnienv, IntPtr native__this)
		{
			// Entered from Java. The handle is looked up as its managed wrapper with DoNotTransfer
			// because Java still owns that reference. The call then lands on the managed override.
			Com.Five_corp.AD.FiveAd __this = global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsSoundEnabled;
		}
#pragma warning restore 0169

		public static unsafe int SdkVersion {
			[Register ("getSdkVersion", "()I", "")]
			get {
				const string __id = "getSdkVersion.()I";
				try {
					// A static call with no arguments, so null is passed instead of an argument
					// buffer.
					int __rm = _members.StaticMethods.InvokeInt32Method (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		public static unsafe global::Com.Five_corp.AD.FiveAd Singleton {
			[Register ("getSingleton", "()Lcom/five_corp/ad/FiveAd;", "")]
			get {
				const string __id = "getSingleton.()Lcom/five_corp/ad/FiveAd;";
				try {
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
					// Wraps the Java instance returned by the static getSingleton, taking
					// ownership of its local reference.
					return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		public virtual unsafe int Version {
			[Register ("getVersion", "()I", "GetGetVersionHandler")]
			get {
				const string __id = "getVersion.()I";
				try {
					// The call goes through Java virtual dispatch, so an override of getVersion in
					// a Java subclass is honoured.
					int __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

#pragma warning disable 0169
		/// <summary>
		/// Follows the same lazy caching as GetIsSoundEnabledHandler and stores the delegate in
		/// cb_getVersion, which is declared further down. Java uses it to reach a managed override
		/// of Version.
		/// </summary>
		static Delegate GetGetVersionHandler ()
		{
			if (cb_getVersion == null)
				cb_getVersion = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_I) n_GetVersion);
			return cb_getVersion;
		}

		static int n_GetVersion (IntPtr jnienv, IntPtr native__this)
		{
			Com.Five_corp.AD.FiveAd __this = global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Version;
		}
#pragma warning restore 0169

		/// <summary>
		/// Managed subclasses must implement this. Java reaches it through n_IsSoundEnabled, and
		/// FiveAdInvoker forwards it back to Java.
		/// </summary>
		public abstract bool IsSoundEnabled { 
			[Register ("isSoundEnabled", "()Z", "GetIsSoundEnabledHandler")]
			get;
		}

		static Delegate cb_getVersion;
		static Delegate cb_enableSound_Z;
		/// <summary>
		/// Abstract, so each managed subclass supplies the body. Java calls reach it through
		/// n_EnableSound_Z, which passes the bool through unchanged.
		/// </summary>
		[Register ("enableSound", "(Z)V", "GetEnableSound_ZHandler")]
		public abstract void EnableSound (bool p0);

#pragma warning disable 0169
		static Delegate GetEnableSound_ZHandler ()
		{
			if (cb_enableSound_Z == null)
				cb_enableSound_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPZ_V) n_EnableSound_Z);
			return cb_enableSound_Z;
		}

		static void n_EnableSound_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			Com.Five_corp.AD.FiveAd __this = global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.EnableSound (p0);
		}
#pragma warning restore 0169

		[Register ("initialize", "(Landroid/content/Context;Lcom/five_corp/ad/FiveAdConfig;)V", "")]
		public static unsafe void Initialize (global::Android.Content.Context p0, global::Com.Five_corp.AD.FiveAdConfig p1)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null Context or config is sent to Java as a null reference rather than
				// rejected here, so any null check happens on the Java side.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue ((p1 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p1).Handle);
				_members.StaticMethods.InvokeVoidMethod ("initialize.(Landroid/content/Context;Lcom/five_corp/ad/FiveAdConfig;)V", __args);
			} finally {
				// Keeps both arguments reachable until the Java call has returned, so their Java
				// objects cannot be released by collection in the middle of the call.
				GC.KeepAlive (p0);
				GC.KeepAlive (p1);
			}
		}

		[Register ("registerWebView", "(Landroid/webkit/WebView;)Lcom/five_corp/ad/WebViewRequestInterceptor;", "GetRegisterWebView_Landroid_webkit_WebView_Handler")]
		public virtual unsafe global::Com.Five_corp.AD.IWebViewRequestInterceptor RegisterWebView (global::Android.Webkit.WebView p0)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod ("registerWebView.(Landroid/webkit/WebView;)Lcom/five_corp/ad/WebViewRequestInterceptor;", this, __args);
				// The Java return type is an interface, so GetObject wraps the handle as
				// IWebViewRequestInterceptor.
				return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.IWebViewRequestInterceptor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (p0);
			}
		}

#pragma warning disable 0169
		static Delegate GetRegisterWebView_Landroid_webkit_WebView_Handler ()
		{
			if (cb_registerWebView_Landroid_webkit_WebView_ == null)
				cb_registerWebView_Landroid_webkit_WebView_ = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPL_L) n_RegisterWebView_Landroid_webkit_WebView_);
			return cb_registerWebView_Landroid_webkit_WebView_;
		}

		/// <summary>
		/// Handles calls coming from Java. The WebView handle is wrapped without taking ownership.
		/// The managed result is then turned into a new local reference, which is returned to Java
		/// for it to own.
		/// </summary>
		static IntPtr n_RegisterWebView_Landroid_webkit_WebView_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			Com.Five_corp.AD.FiveAd __this = global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<Android.Webkit.WebView> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.RegisterWebView (p0));
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_registerWebView_Landroid_webkit_WebView_Z;
		static Delegate cb_registerWebView_Landroid_webkit_WebView_;
		/// <summary>
		/// Abstract overload with an extra bool. It is reached from Java through
		/// n_RegisterWebView_Landroid_webkit_WebView_Z, and FiveAdInvoker implements it by calling
		/// the Java method.
		/// </summary>
		[Register ("registerWebView", "(Landroid/webkit/WebView;Z)Lcom/five_corp/ad/WebViewRequestInterceptor;", "GetRegisterWebView_Landroid_webkit_WebView_ZHandler")]
		public abstract global::Com.Five_corp.AD.IWebViewRequestInterceptor RegisterWebView (global::Android.Webkit.WebView p0, bool p1);

#pragma warning disable 0169
		static Delegate GetRegisterWebView_Landroid_webkit_WebView_ZHandler ()
		{
			if (cb_registerWebView_Landroid_webkit_WebView_Z == null)
				cb_registerWebView_Landroid_webkit_WebView_Z = JNINativeWrapper.CreateDelegate ((_JniMarshal_PPLZ_L) n_RegisterWebView_Landroid_webkit_WebView_Z);
			return cb_registerWebView_Landroid_webkit_WebView_Z;
		}

		static IntPtr n_RegisterWebView_Landroid_webkit_WebView_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
		{
			Com.Five_corp.AD.FiveAd __this = global::Java.Lang.Object.GetObject<Com.Five_corp.AD.FiveAd> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<Android.Webkit.WebView> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.RegisterWebView (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		public static unsafe bool IsInitialized {
			[Register ("isInitialized", "()Z", "")]
			get {
				const string __id = "isInitialized.()Z";
				try {
					bool __rm = _members.StaticMethods.InvokeBooleanMethod (__id, null);
					return __rm;
				} finally {
				}
			}
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. The transfer argument
		/// says who owns the handle.
		/// </summary>
		protected FiveAd (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public unsafe FiveAd () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java object is already bound, for example because Java created this object
			// first, the constructor does not create another one.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// Passing the actual runtime type lets a managed subclass be created through its
				// own registered Java class instead of this abstract one.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			} finally {
			}
		}

	}

	/// <summary>
	/// The runtime creates this concrete class for a Java object of this abstract type that has no
	/// managed subclass wrapper. It lets the abstract members be called by forwarding each of them
	/// to Java.
	/// </summary>
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAd", DoNotGenerateAcw=true)]
	internal class FiveAdInvoker : FiveAd {

		public FiveAdInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		static readonly JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAd", typeof (FiveAdInvoker));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		public override unsafe bool IsSoundEnabled {
			[Register ("isSoundEnabled", "()Z", "GetIsSoundEnabledHandler")]
			get {
				const string __id = "isSoundEnabled.()Z";
				try {
					// InvokeAbstract… calls always go through Java virtual dispatch, because there
					// is no managed body to fall back on.
					bool __rm = _members.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, null);
					return __rm;
				} finally {
				}
			}
		}

		[Register ("enableSound", "(Z)V", "GetEnableSound_ZHandler")]
		public override unsafe void EnableSound (bool p0)
		{
			const string __id = "enableSound.(Z)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (p0);
				// Packs the bool into a one-slot argument buffer and makes a virtual call to the
				// Java enableSound.
				_members.InstanceMethods.InvokeAbstractVoidMethod (__id, this, __args);
			} finally {
			}
		}

		[Register ("registerWebView", "(Landroid/webkit/WebView;Z)Lcom/five_corp/ad/WebViewRequestInterceptor;", "GetRegisterWebView_Landroid_webkit_WebView_ZHandler")]
		public override unsafe global::Com.Five_corp.AD.IWebViewRequestInterceptor RegisterWebView (global::Android.Webkit.WebView p0, bool p1)
		{
			const string __id = "registerWebView.(Landroid/webkit/WebView;Z)Lcom/five_corp/ad/WebViewRequestInterceptor;";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				// A null WebView is passed to Java as a null reference. GC.KeepAlive in the
				// finally block keeps the WebView alive until the call returns.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				__args [1] = new JniArgumentValue (p1);
				var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
				return global::Java.Lang.Object.GetObject<Com.Five_corp.AD.IWebViewRequestInterceptor> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				GC.KeepAlive (p0);
			}
		}

	}
}
