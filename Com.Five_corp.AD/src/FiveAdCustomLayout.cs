/*
 * Wraps a Java ad-view class, a FrameLayout that also implements IFiveAdInterface, so managed code
 * can create it, read its ad text, size and state, set a tag and listener, toggle sound and start
 * loading. Most members go through the shared static _members table, which finds the Java method
 * or field by its "name.signature" string. Strings and objects Java returns come back as local
 * references that the wrapper takes over, converts and frees. For each overridable Java method, a
 * Get...Handler builds and caches a delegate in a cb_ field. That delegate points at an n_
 * function, which finds the managed instance for the incoming Java handle and calls the virtual
 * member, so a managed subclass's override runs when Java calls the method.
 */
using System;
using System.Text;
using Android;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Five_corp.AD;

namespace Com.Five_corp.AD
{
    /// <summary>
    /// DoNotGenerateAcw stops the build from emitting a Java wrapper class for this type, because
    /// it maps onto the existing Java class named here rather than defining a new one.
    /// </summary>
    [Register("com/five_corp/ad/FiveAdCustomLayout", DoNotGenerateAcw = true)]
    public class FiveAdCustomLayout : FrameLayout, IFiveAdInterface
    {
        /// <summary>
        /// Shared by every instance and member. It holds the Java class reference and caches method
        /// and field IDs by their "name.signature" keys, so each lookup is done once. Passing
        /// typeof(FiveAdCustomLayout) makes this type the declaring type for the dispatch checks
        /// described on the AdParameter getter.
        /// </summary>
        static readonly Java.Interop.JniPeerMembers _members = new XAPeerMembers("com/five_corp/ad/FiveAdCustomLayout", typeof(FiveAdCustomLayout));

        /// <summary>
        /// Each cb_ field starts null and is filled on the first request to its Get...Handler, then
        /// reused. Holding the delegate in a static field keeps it reachable, so it is not
        /// collected while native code still holds a pointer to it.
        /// </summary>
        static Delegate cb_getAdParameter;
        static Delegate cb_getAdTitle;
        static Delegate cb_getAdvertiserName;
        static Delegate cb_getButtonText;
        static Delegate cb_getCreativeType;
        static Delegate cb_getDescriptionText;
        static Delegate cb_getFiveAdTag;
        static Delegate cb_setFiveAdTag_Ljava_lang_String_;
        static Delegate cb_isSoundEnabled;
        static Delegate cb_getListener;
        static Delegate cb_setListener_Lcom_five_corp_ad_FiveAdListener_;
        static Delegate cb_getLogicalHeight;
        static Delegate cb_getLogicalWidth;
        static Delegate cb_getSlotId;
        static Delegate cb_getState;
        static Delegate cb_a;
        static Delegate cb_a_Z;
        static Delegate cb_enableSound_Z;
        static Delegate cb_loadAd;
        static Delegate cb_loadAdAsync;
        static Delegate cb_onAttachedToWindow;
        static Delegate cb_onMeasure_II;

        /// <summary>
        /// Reads and writes the Java instance field b directly, with no getter method in between.
        /// The getter takes over the local reference that the field read returns, so it is released
        /// once converted to a managed string.
        /// </summary>
        [Register("b")]
        public string B
        {
            get
            {
                var __v = _members.InstanceFields.GetObjectValue("b.Ljava/lang/String;", this);
                return JNIEnv.GetString(__v.Handle, JniHandleOwnership.TransferLocalRef);
            }
            set
            {
                // The new Java string is a local reference. It is deleted in finally whether
                // SetValue succeeds or throws; the field keeps its own reference to the object, so
                // dropping the local one does not clear it.
                IntPtr native_value = JNIEnv.NewString(value);
                try
                {
                    _members.InstanceFields.SetValue("b.Ljava/lang/String;", this, new Java.Interop.JniObjectReference(native_value));
                }
                finally
                {
                    JNIEnv.DeleteLocalRef(native_value);
                }
            }
        }

        /// <summary>
        /// D, E and F read and write primitive fields ("Z" is boolean and "I" is int in JNI
        /// signatures). They pass values by copy, so, unlike B, there is no reference to release.
        /// </summary>
        [Register("d")]
        public bool D
        {
            get
            {
                return _members.InstanceFields.GetBooleanValue("d.Z", this);
            }
            set
            {
                _members.InstanceFields.SetValue("d.Z", this, value);
            }
        }

        [Register("e")]
        public int E
        {
            get
            {
                return _members.InstanceFields.GetInt32Value("e.I", this);
            }
            set
            {
                _members.InstanceFields.SetValue("e.I", this, value);
            }
        }

        [Register("f")]
        public bool F
        {
            get
            {
                return _members.InstanceFields.GetBooleanValue("f.Z", this);
            }
            set
            {
                _members.InstanceFields.SetValue("f.Z", this, value);
            }
        }

        /// <summary>
        /// The raw JNI handle of the Java class, exposed inside the assembly. It stays valid for as
        /// long as _members exists because _members owns the class reference.
        /// </summary>
        internal static IntPtr class_ref
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        public override Java.Interop.JniPeerMembers JniPeerMembers
        {
            get { return _members; }
        }

        /// <summary>
        /// ThresholdClass and ThresholdType tell the Java.Lang.Object base which Java class and
        /// managed type this wrapper declares. The base uses them to tell an instance of exactly
        /// this type from a managed subclass.
        /// </summary>
        protected override IntPtr ThresholdClass
        {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override Type ThresholdType
        {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Used by the runtime when it wraps a Java object that already exists. transfer says
        /// whether this wrapper takes ownership of javaReference or only borrows it.
        /// </summary>
        protected FiveAdCustomLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        [Register(".ctor", "(Landroid/content/Context;)V", "")]
        public unsafe FiveAdCustomLayout(Android.Content.Context p0) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string __id = "(Landroid/content/Context;)V";

            // A handle is already set when the Java side built the object and the runtime is now
            // attaching this managed peer. Returning early avoids creating a second Java object
            // for the same wrapper.
            if (Handle != IntPtr.Zero)
                return;

            try
            {
                // Arguments live on the stack only for the duration of the call. A null context is
                // passed as a null Java reference rather than throwing here.
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                __args[0] = new Java.Interop.JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
                // Creation happens in two steps around SetHandle. StartCreateInstance is given
                // GetType(), so a managed subclass is created as its own Java class. SetHandle
                // binds this wrapper to the new local reference before FinishCreateInstance, which
                // takes this wrapper as its target.
                var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                // Keeps the managed context alive until the JNI call has used its raw handle.
                // Without it the wrapper could be collected mid-call and its Java reference
                // released.
                GC.KeepAlive(p0);
            }
        }

        [Register(".ctor", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
        public unsafe FiveAdCustomLayout(Android.Content.Context p0, string p1) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            const string __id = "(Landroid/content/Context;Ljava/lang/String;)V";

            if (Handle != IntPtr.Zero)
                return;

            // The Java string is created before try so that finally can always delete it,
            // including when creation throws.
            IntPtr native_p1 = JNIEnv.NewString(p1);
            try
            {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[2];
                __args[0] = new Java.Interop.JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
                __args[1] = new Java.Interop.JniArgumentValue(native_p1);
                var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_p1);
                GC.KeepAlive(p0);
            }
        }

        [Register(".ctor", "(Landroid/content/Context;Ljava/lang/String;I)V", "")]
        public unsafe FiveAdCustomLayout(Android.Content.Context p0, string p1, int p2) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Same sequence as the two-argument constructor, with p2 passed as a JNI int by value.
            const string __id = "(Landroid/content/Context;Ljava/lang/String;I)V";

            if (Handle != IntPtr.Zero)
                return;

            IntPtr native_p1 = JNIEnv.NewString(p1);
            try
            {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[3];
                __args[0] = new Java.Interop.JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
                __args[1] = new Java.Interop.JniArgumentValue(native_p1);
                __args[2] = new Java.Interop.JniArgumentValue(p2);
                var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_p1);
                GC.KeepAlive(p0);
            }
        }

        [Register(".ctor", "(Landroid/content/Context;Ljava/lang/String;IZZ)V", "")]
        public unsafe FiveAdCustomLayout(Android.Content.Context p0, string p1, int p2, bool p3, bool p4) : base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Same sequence again. p3 and p4 are passed as JNI booleans, so only p1 needs a local
            // reference freed.
            const string __id = "(Landroid/content/Context;Ljava/lang/String;IZZ)V";

            if (Handle != IntPtr.Zero)
                return;

            IntPtr native_p1 = JNIEnv.NewString(p1);
            try
            {
                Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[5];
                __args[0] = new Java.Interop.JniArgumentValue(p0 == null ? IntPtr.Zero : p0.Handle);
                __args[1] = new Java.Interop.JniArgumentValue(native_p1);
                __args[2] = new Java.Interop.JniArgumentValue(p2);
                __args[3] = new Java.Interop.JniArgumentValue(p3);
                __args[4] = new Java.Interop.JniArgumentValue(p4);
                var __r = _members.InstanceMethods.StartCreateInstance(__id, GetType(), __args);
                SetHandle(__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance(__id, this, __args);
            }
            finally
            {
                JNIEnv.DeleteLocalRef(native_p1);
                GC.KeepAlive(p0);
            }
        }

        /// <summary>
        /// Named by the third argument of the Register attribute on AdParameter. The runtime calls
        /// it when a managed subclass overrides that getter, so the Java method can be bound to
        /// n_GetAdParameter. There is no lock, so two threads arriving at the same time may each
        /// build a delegate; the last assignment wins.
        /// </summary>
        static Delegate GetGetAdParameterHandler()
        {
            if (cb_getAdParameter == null)
                cb_getAdParameter = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAdParameter));
            return cb_getAdParameter;
        }

        /// <summary>
        /// Entry point when Java calls getAdParameter on an object whose managed class overrides
        /// it. DoNotTransfer is used because the JNI caller owns native__this. The returned string
        /// is a new local reference that Java takes over.
        /// </summary>
        static IntPtr n_GetAdParameter(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.AdParameter);
        }

        public virtual unsafe string AdParameter
        {
            [Register("getAdParameter", "()Ljava/lang/String;", "GetGetAdParameterHandler")]
            get
            {
                // InvokeVirtual* calls Java virtually when this object is exactly this type. For a
                // managed subclass it calls this class's Java method non-virtually, so a subclass
                // override that calls base does not loop back into itself.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getAdParameter.()Ljava/lang/String;", this, null);
                // TransferLocalRef frees the returned reference after conversion. A null Java
                // string comes back as null.
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetAdTitleHandler()
        {
            if (cb_getAdTitle == null)
                cb_getAdTitle = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAdTitle));
            return cb_getAdTitle;
        }

        static IntPtr n_GetAdTitle(IntPtr jnienv, IntPtr native__this)
        {
            // Same callback pattern as n_GetAdParameter, routed to the AdTitle getter.
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.AdTitle);
        }

        public virtual unsafe string AdTitle
        {
            [Register("getAdTitle", "()Ljava/lang/String;", "GetGetAdTitleHandler")]
            get
            {
                // Same virtual dispatch and local reference handling as AdParameter.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getAdTitle.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetAdvertiserNameHandler()
        {
            if (cb_getAdvertiserName == null)
                cb_getAdvertiserName = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetAdvertiserName));
            return cb_getAdvertiserName;
        }

        static IntPtr n_GetAdvertiserName(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.AdvertiserName);
        }

        public virtual unsafe string AdvertiserName
        {
            [Register("getAdvertiserName", "()Ljava/lang/String;", "GetGetAdvertiserNameHandler")]
            get
            {
                // Each string getter below follows the AdParameter pattern, differing only in the
                // Java method key.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getAdvertiserName.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetButtonTextHandler()
        {
            if (cb_getButtonText == null)
                cb_getButtonText = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetButtonText));
            return cb_getButtonText;
        }

        static IntPtr n_GetButtonText(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.ButtonText);
        }

        public virtual unsafe string ButtonText
        {
            [Register("getButtonText", "()Ljava/lang/String;", "GetGetButtonTextHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getButtonText.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetCreativeTypeHandler()
        {
            if (cb_getCreativeType == null)
                cb_getCreativeType = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetCreativeType));
            return cb_getCreativeType;
        }

        static IntPtr n_GetCreativeType(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // CreativeType is a Java object, not a string, so ToLocalJniHandle hands Java a new
            // local reference to the peer's object.
            return JNIEnv.ToLocalJniHandle(__this.CreativeType);
        }

        public virtual unsafe CreativeType CreativeType
        {
            [Register("getCreativeType", "()Lcom/five_corp/ad/CreativeType;", "GetGetCreativeTypeHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getCreativeType.()Lcom/five_corp/ad/CreativeType;", this, null);
                // GetObject returns the managed peer already registered for that Java object if
                // there is one; otherwise it makes a new wrapper. It also takes over the local
                // reference.
                return Java.Lang.Object.GetObject<CreativeType>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetDescriptionTextHandler()
        {
            if (cb_getDescriptionText == null)
                cb_getDescriptionText = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetDescriptionText));
            return cb_getDescriptionText;
        }

        static IntPtr n_GetDescriptionText(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.DescriptionText);
        }

        public virtual unsafe string DescriptionText
        {
            [Register("getDescriptionText", "()Ljava/lang/String;", "GetGetDescriptionTextHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getDescriptionText.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetFiveAdTagHandler()
        {
            if (cb_getFiveAdTag == null)
                cb_getFiveAdTag = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetFiveAdTag));
            return cb_getFiveAdTag;
        }

        static IntPtr n_GetFiveAdTag(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.FiveAdTag);
        }

        static Delegate GetSetFiveAdTag_Ljava_lang_String_Handler()
        {
            if (cb_setFiveAdTag_Ljava_lang_String_ == null)
                cb_setFiveAdTag_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetFiveAdTag_Ljava_lang_String_));
            return cb_setFiveAdTag_Ljava_lang_String_;
        }

        static void n_SetFiveAdTag_Ljava_lang_String_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // The incoming string belongs to the JNI caller, so it is read with DoNotTransfer and
            // not freed here.
            var p0 = JNIEnv.GetString(native_p0, JniHandleOwnership.DoNotTransfer);
            __this.FiveAdTag = p0;
        }

        public virtual unsafe string FiveAdTag
        {
            [Register("getFiveAdTag", "()Ljava/lang/String;", "GetGetFiveAdTagHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getFiveAdTag.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            // The setter is registered separately from the getter, so a subclass can override
            // either one on its own.
            [Register("setFiveAdTag", "(Ljava/lang/String;)V", "GetSetFiveAdTag_Ljava_lang_String_Handler")]
            set
            {
                // The tag is copied into a Java string, passed to setFiveAdTag, then its local
                // reference is deleted in finally even if the call throws.
                IntPtr native_value = JNIEnv.NewString(value);
                try
                {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    __args[0] = new Java.Interop.JniArgumentValue(native_value);
                    _members.InstanceMethods.InvokeVirtualVoidMethod("setFiveAdTag.(Ljava/lang/String;)V", this, __args);
                }
                finally
                {
                    JNIEnv.DeleteLocalRef(native_value);
                }
            }
        }

        static Delegate GetIsSoundEnabledHandler()
        {
            if (cb_isSoundEnabled == null)
                cb_isSoundEnabled = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_Z(n_IsSoundEnabled));
            return cb_isSoundEnabled;
        }

        /// <summary>
        /// Returns the managed IsSoundEnabled value directly; booleans cross JNI as values, so
        /// there is nothing to release.
        /// </summary>
        static bool n_IsSoundEnabled(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.IsSoundEnabled;
        }

        public virtual unsafe bool IsSoundEnabled
        {
            [Register("isSoundEnabled", "()Z", "GetIsSoundEnabledHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod("isSoundEnabled.()Z", this, null);
            }
        }

        static Delegate GetGetListenerHandler()
        {
            if (cb_getListener == null)
                cb_getListener = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetListener));
            return cb_getListener;
        }

        static IntPtr n_GetListener(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Hands Java a local reference to the listener's Java object, so a managed listener
            // must have a Java peer to be returned here.
            return JNIEnv.ToLocalJniHandle(__this.Listener);
        }

        static Delegate GetSetListener_Lcom_five_corp_ad_FiveAdListener_Handler()
        {
            if (cb_setListener_Lcom_five_corp_ad_FiveAdListener_ == null)
                cb_setListener_Lcom_five_corp_ad_FiveAdListener_ = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPL_V(n_SetListener_Lcom_five_corp_ad_FiveAdListener_));
            return cb_setListener_Lcom_five_corp_ad_FiveAdListener_;
        }

        static void n_SetListener_Lcom_five_corp_ad_FiveAdListener_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Maps the caller-owned Java listener to its managed object without taking ownership,
            // then routes it through the virtual setter so subclass overrides run.
            var p0 = Java.Lang.Object.GetObject<IFiveAdListener>(native_p0, JniHandleOwnership.DoNotTransfer);
            __this.Listener = p0;
        }

        public virtual unsafe IFiveAdListener Listener
        {
            [Register("getListener", "()Lcom/five_corp/ad/FiveAdListener;", "GetGetListenerHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getListener.()Lcom/five_corp/ad/FiveAdListener;", this, null);
                return Java.Lang.Object.GetObject<IFiveAdListener>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setListener", "(Lcom/five_corp/ad/FiveAdListener;)V", "GetSetListener_Lcom_five_corp_ad_FiveAdListener_Handler")]
            set
            {
                try
                {
                    Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
                    // The cast to Java.Lang.Object is how the raw handle is reached. A listener
                    // that is not a Java.Lang.Object throws InvalidCastException here, before any
                    // JNI call. A null listener is passed as a null reference.
                    __args[0] = new Java.Interop.JniArgumentValue(value == null ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                    _members.InstanceMethods.InvokeVirtualVoidMethod("setListener.(Lcom/five_corp/ad/FiveAdListener;)V", this, __args);
                }
                finally
                {
                    // Keeps the listener wrapper alive until setListener has used its handle.
                    GC.KeepAlive(value);
                }
            }
        }

        static Delegate GetGetLogicalHeightHandler()
        {
            if (cb_getLogicalHeight == null)
                cb_getLogicalHeight = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_I(n_GetLogicalHeight));
            return cb_getLogicalHeight;
        }

        static int n_GetLogicalHeight(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.LogicalHeight;
        }

        /// <summary>
        /// LogicalHeight and LogicalWidth return JNI ints directly from the Java getters; the
        /// managed side does no conversion or caching.
        /// </summary>
        public virtual unsafe int LogicalHeight
        {
            [Register("getLogicalHeight", "()I", "GetGetLogicalHeightHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt32Method("getLogicalHeight.()I", this, null);
            }
        }

        static Delegate GetGetLogicalWidthHandler()
        {
            if (cb_getLogicalWidth == null)
                cb_getLogicalWidth = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_I(n_GetLogicalWidth));
            return cb_getLogicalWidth;
        }

        static int n_GetLogicalWidth(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return __this.LogicalWidth;
        }

        public virtual unsafe int LogicalWidth
        {
            [Register("getLogicalWidth", "()I", "GetGetLogicalWidthHandler")]
            get
            {
                return _members.InstanceMethods.InvokeVirtualInt32Method("getLogicalWidth.()I", this, null);
            }
        }

        static Delegate GetGetSlotIdHandler()
        {
            if (cb_getSlotId == null)
                cb_getSlotId = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetSlotId));
            return cb_getSlotId;
        }

        static IntPtr n_GetSlotId(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString(__this.SlotId);
        }

        public virtual unsafe string SlotId
        {
            [Register("getSlotId", "()Ljava/lang/String;", "GetGetSlotIdHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getSlotId.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        static Delegate GetGetStateHandler()
        {
            if (cb_getState == null)
                cb_getState = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_L(n_GetState));
            return cb_getState;
        }

        static IntPtr n_GetState(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle(__this.State);
        }

        public virtual unsafe FiveAdState State
        {
            [Register("getState", "()Lcom/five_corp/ad/FiveAdState;", "GetGetStateHandler")]
            get
            {
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod("getState.()Lcom/five_corp/ad/FiveAdState;", this, null);
                return Java.Lang.Object.GetObject<FiveAdState>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// A() and A(bool) are overloads told apart only by their JNI signatures, "a.()V" and
        /// "a.(Z)V", so each has its own cached delegate and callback.
        /// </summary>
        static Delegate GetAHandler()
        {
            if (cb_a == null)
                cb_a = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_A));
            return cb_a;
        }

        static void n_A(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.A();
        }

        [Register("a", "()V", "GetAHandler")]
        public virtual unsafe void A()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("a.()V", this, null);
        }

        static Delegate GetA_ZHandler()
        {
            if (cb_a_Z == null)
                cb_a_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_A_Z));
            return cb_a_Z;
        }

        static void n_A_Z(IntPtr jnienv, IntPtr native__this, bool p0)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.A(p0);
        }

        /// <summary>
        /// Forwards p0 as a JNI boolean to the Java overload a(Z)V.
        /// </summary>
        [Register("a", "(Z)V", "GetA_ZHandler")]
        public virtual unsafe void A(bool p0)
        {
            Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
            __args[0] = new Java.Interop.JniArgumentValue(p0);
            _members.InstanceMethods.InvokeVirtualVoidMethod("a.(Z)V", this, __args);
        }

        static Delegate GetEnableSound_ZHandler()
        {
            if (cb_enableSound_Z == null)
                cb_enableSound_Z = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPZ_V(n_EnableSound_Z));
            return cb_enableSound_Z;
        }

        static void n_EnableSound_Z(IntPtr jnienv, IntPtr native__this, bool p0)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.EnableSound(p0);
        }

        /// <summary>
        /// Passes the flag straight to Java; IsSoundEnabled reads its state back from Java, not
        /// from any managed field.
        /// </summary>
        [Register("enableSound", "(Z)V", "GetEnableSound_ZHandler")]
        public virtual unsafe void EnableSound(bool p0)
        {
            Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[1];
            __args[0] = new Java.Interop.JniArgumentValue(p0);
            _members.InstanceMethods.InvokeVirtualVoidMethod("enableSound.(Z)V", this, __args);
        }

        static Delegate GetLoadAdHandler()
        {
            if (cb_loadAd == null)
                cb_loadAd = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_LoadAd));
            return cb_loadAd;
        }

        static void n_LoadAd(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.LoadAd();
        }

        /// <summary>
        /// Returns when the Java loadAd method returns; what happens next, including listener
        /// callbacks, is decided on the Java side.
        /// </summary>
        [Register("loadAd", "()V", "GetLoadAdHandler")]
        public virtual unsafe void LoadAd()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("loadAd.()V", this, null);
        }

        static Delegate GetLoadAdAsyncHandler()
        {
            if (cb_loadAdAsync == null)
                cb_loadAdAsync = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_LoadAdAsync));
            return cb_loadAdAsync;
        }

        static void n_LoadAdAsync(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.LoadAdAsync();
        }

        /// <summary>
        /// Forwards to the Java loadAdAsync method with no arguments. The managed side returns
        /// nothing and does not track when loading completes.
        /// </summary>
        [Register("loadAdAsync", "()V", "GetLoadAdAsyncHandler")]
        public virtual unsafe void LoadAdAsync()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("loadAdAsync.()V", this, null);
        }

        static Delegate GetOnAttachedToWindowHandler()
        {
            if (cb_onAttachedToWindow == null)
                cb_onAttachedToWindow = JNINativeWrapper.CreateDelegate(new _JniMarshal_PP_V(n_OnAttachedToWindow));
            return cb_onAttachedToWindow;
        }

        static void n_OnAttachedToWindow(IntPtr jnienv, IntPtr native__this)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnAttachedToWindow();
        }

        /// <summary>
        /// Routes to the Java onAttachedToWindow of this class, so the Java implementation runs for
        /// this layout. A managed subclass can override it and still be called from Java through
        /// n_OnAttachedToWindow.
        /// </summary>
        [Register("onAttachedToWindow", "()V", "GetOnAttachedToWindowHandler")]
        public virtual unsafe void OnAttachedToWindow()
        {
            _members.InstanceMethods.InvokeVirtualVoidMethod("onAttachedToWindow.()V", this, null);
        }

        static Delegate GetOnMeasure_IIHandler()
        {
            if (cb_onMeasure_II == null)
                cb_onMeasure_II = JNINativeWrapper.CreateDelegate(new _JniMarshal_PPII_V(n_OnMeasure_II));
            return cb_onMeasure_II;
        }

        static void n_OnMeasure_II(IntPtr jnienv, IntPtr native__this, int p0, int p1)
        {
            var __this = Java.Lang.Object.GetObject<FiveAdCustomLayout>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            __this.OnMeasure(p0, p1);
        }

        /// <summary>
        /// p0 and p1 are the width and height measure specs from Android's View.onMeasure(int,
        /// int), packed mode-and-size ints. They are passed to Java unchanged.
        /// </summary>
        [Register("onMeasure", "(II)V", "GetOnMeasure_IIHandler")]
        public virtual unsafe void OnMeasure(int p0, int p1)
        {
            Java.Interop.JniArgumentValue* __args = stackalloc Java.Interop.JniArgumentValue[2];
            __args[0] = new Java.Interop.JniArgumentValue(p0);
            __args[1] = new Java.Interop.JniArgumentValue(p1);
            _members.InstanceMethods.InvokeVirtualVoidMethod("onMeasure.(II)V", this, __args);
        }

        /// <summary>
        /// Builds a new IFiveAdListenerImplementor around this layout on each call; no instance is
        /// cached in a field.
        /// </summary>
        IFiveAdListenerImplementor __CreateIFiveAdListenerImplementor()
        {
            return new IFiveAdListenerImplementor(this);
        }
    }
}
