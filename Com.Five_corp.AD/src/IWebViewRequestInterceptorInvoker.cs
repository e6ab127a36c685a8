/*
 * Lets managed code call a Java object that implements the WebView request interceptor interface.
 * It also supplies the static bridge methods through which Java calls a managed implementation.
 * The constructor checks the handle's class and keeps a global reference to the object's actual
 * class. Each ShouldInterceptRequest overload looks up its Java method ID on that class the first
 * time, packs its two arguments as JValues, calls through JNI and wraps the returned response.
 * Dispose frees the global class reference before the base disposes the object itself.
 */
using System;
using Android.Runtime;
using Android.Webkit;
using Java.Interop;
using Java.Lang;

namespace Com.Five_corp.AD
{
    [global::Android.Runtime.Register("com/five_corp/ad/WebViewRequestInterceptor", DoNotGenerateAcw = true)]
    internal class IWebViewRequestInterceptorInvoker : Java.Lang.Object, global::Com.Five_corp.AD.IWebViewRequestInterceptor
    {
        /// <summary>
        /// Shared by all instances; it binds the Java type name to this managed type and provides
        /// the interface's class reference.
        /// </summary>
        static readonly JniPeerMembers _members = new XAPeerMembers("com/five_corp/ad/WebViewRequestInterceptor", typeof(IWebViewRequestInterceptorInvoker));

        static IntPtr java_class_ref
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Hides the base GetObject so that callers get the result typed as the interface.
        /// </summary>
        new public static global::Com.Five_corp.AD.IWebViewRequestInterceptor GetObject(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
        {
            return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IWebViewRequestInterceptor>(handle, transfer);
        }

        /// <summary>
        /// Runs before the base constructor stores the handle. A handle whose object does not
        /// implement the interface throws InvalidCastException naming the object's actual Java
        /// class, so an invoker is never built around such an object.
        /// </summary>
        static global::System.IntPtr Validate(global::System.IntPtr handle)
        {
            if (!JNIEnv.IsInstanceOf(handle, java_class_ref))
                throw new global::System.InvalidCastException(string.Format("Unable to convert instance of type '{0}' to type '{1}'.",
                        JNIEnv.GetClassNameFromInstance(handle), "com.five_corp.ad.WebViewRequestInterceptor"));
            return handle;
        }

        /// <summary>
        /// class_ref is deleted and then zeroed, so a second Dispose does not delete it again; the
        /// base call then disposes the wrapped object.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (class_ref != IntPtr.Zero)
                JNIEnv.DeleteGlobalRef(class_ref);
            class_ref = IntPtr.Zero;
            base.Dispose(disposing);
        }

        public override global::Java.Interop.JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// Returns the per-instance concrete class, not the interface class held by _members.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return class_ref; }
        }

        protected override global::System.Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Global reference to the wrapped object's runtime class, owned by this instance and freed
        /// in Dispose; the method IDs below are looked up on it.
        /// </summary>
        IntPtr class_ref;

        public IWebViewRequestInterceptorInvoker(global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(Validate(handle), transfer)
        {
            // GetObjectClass returns a local reference that is only valid in the current native
            // frame. It is promoted to a global reference, and the local one is deleted straight
            // away.
            IntPtr local_ref = JNIEnv.GetObjectClass(Handle);
            class_ref = JNIEnv.NewGlobalRef(local_ref);
            JNIEnv.DeleteLocalRef(local_ref);
        }

        /// <summary>
        /// The static delegate is created once and then reused by every instance; the method ID is
        /// cached per instance on its first call.
        /// </summary>
        private static Delegate cb_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_;
        private IntPtr id_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_;

        /// <summary>
        /// Wraps the static bridge method below in a delegate of the _JniMarshal_PPLL_L shape:
        /// environment, target object, two object references, and an object result.
        /// </summary>
        private static Delegate GetShouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_Handler()
        {
            if (cb_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_ == null)
                cb_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLL_L)n_ShouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_);
            return cb_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_;
        }

        /// <summary>
        /// Entry point when Java calls this method on a managed implementation. The raw handles are
        /// looked up as managed peers without taking ownership, and the response goes back to Java
        /// as a new local reference.
        /// </summary>
        private static IntPtr n_ShouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
            global::Com.Five_corp.AD.IWebViewRequestInterceptor __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IWebViewRequestInterceptor>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView>(native_p0, JniHandleOwnership.DoNotTransfer);
            global::Android.Webkit.IWebResourceRequest p1 = global::Java.Lang.Object.GetObject<global::Android.Webkit.IWebResourceRequest>(native_p1, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = JNIEnv.ToLocalJniHandle(__this.ShouldInterceptRequest(p0, p1));
            return __ret;
        }

        /// <summary>
        /// <para>This method is called by a WebView before loading the specified WebResourceRequest.</para>
        /// </summary>
        /// <param name="p0">the WebView that wants to read the request.</param>
        /// <param name="p1">the request that the WebView wants to load.</param>
        /// <returns>a WebResourceResponse to answer the request, or null if the WebView should handle it itself</returns>
        public unsafe global::Android.Webkit.WebResourceResponse ShouldInterceptRequest(global::Android.Webkit.WebView p0, global::Android.Webkit.IWebResourceRequest p1)
        {
            // Zero means the ID has not been resolved yet; the lookup uses the object's own class,
            // so any implementing class resolves.
            if (id_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_ == IntPtr.Zero)
                id_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_ = JNIEnv.GetMethodID(class_ref, "shouldInterceptRequest", "(Landroid/webkit/WebView;Landroid/webkit/WebResourceRequest;)Landroid/webkit/WebResourceResponse;");
            JValue* __args = stackalloc JValue[2];
            // A null argument is passed to Java as a null reference (IntPtr.Zero).
            __args[0] = new JValue(p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object)p0).Handle);
            __args[1] = new JValue(p1 == null ? IntPtr.Zero : ((global::Java.Lang.Object)p1).Handle);
            // The call returns a local reference, and TransferLocalRef lets the new wrapper take
            // it over; a null Java result gives a null return value.
            global::Android.Webkit.WebResourceResponse __ret = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebResourceResponse>(JNIEnv.CallObjectMethod(((global::Java.Lang.Object)this).Handle, id_shouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_, __args), JniHandleOwnership.TransferLocalRef);
            return __ret;
        }

        private static Delegate cb_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_;
        private IntPtr id_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_;

        private static Delegate GetShouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_Handler()
        {
            if (cb_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_ == null)
                cb_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate((_JniMarshal_PPLL_L)n_ShouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_);
            return cb_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_;
        }

        /// <summary>
        /// Same bridge as above, except that the second argument is a Java string, which is copied
        /// into a managed string.
        /// </summary>
        private static IntPtr n_ShouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
            global::Com.Five_corp.AD.IWebViewRequestInterceptor __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.IWebViewRequestInterceptor>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            global::Android.Webkit.WebView p0 = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebView>(native_p0, JniHandleOwnership.DoNotTransfer);
            string p1 = JNIEnv.GetString(native_p1, JniHandleOwnership.DoNotTransfer);
            IntPtr __ret = JNIEnv.ToLocalJniHandle(__this.ShouldInterceptRequest(p0, p1));
            return __ret;
        }

        public unsafe global::Android.Webkit.WebResourceResponse ShouldInterceptRequest(global::Android.Webkit.WebView p0, string p1)
        {
            if (id_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_ == IntPtr.Zero)
                id_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_ = JNIEnv.GetMethodID(class_ref, "shouldInterceptRequest", "(Landroid/webkit/WebView;Ljava/lang/String;)Landroid/webkit/WebResourceResponse;");
            // The managed string is copied into a new Java string local reference, which is
            // deleted once the call has returned.
            IntPtr native_p1 = JNIEnv.NewString(p1);
            JValue* __args = stackalloc JValue[2];
            __args[0] = new JValue(p0 == null ? IntPtr.Zero : ((global::Java.Lang.Object)p0).Handle);
            __args[1] = new JValue(native_p1);
            global::Android.Webkit.WebResourceResponse __ret = global::Java.Lang.Object.GetObject<global::Android.Webkit.WebResourceResponse>(JNIEnv.CallObjectMethod(((global::Java.Lang.Object)this).Handle, id_shouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
            JNIEnv.DeleteLocalRef(native_p1);
            return __ret;
        }
    }
}
