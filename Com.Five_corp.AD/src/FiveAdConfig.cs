/*
 * Exposes a Java configuration object to C# through JNI, with three instance fields reached by
 * name and type signature and five getters or methods forwarded to Java. Each setter turns its
 * managed value into a JNI local reference, writes the field, and then deletes that reference. The
 * static _members table resolves every field and method ID used here, so it must exist before any
 * member runs. For each Java method there is also a cached delegate and a static n_ callback, so
 * that Java code calling that method on a managed subclass reaches the C# override.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']"
	[global::Android.Runtime.Register("com/five_corp/ad/FiveAdConfig", DoNotGenerateAcw=true)]
	public class FiveAdConfig : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/field[@name='formats']"
		[global::Android.Runtime.Register ("formats")]
		public global::Java.Util.EnumSet Formats {
			get {
				const string __id = "formats.Ljava/util/EnumSet;";
				// The field ID string is the Java field name, a dot, then its JNI type descriptor,
				// and it is resolved through _members on first use.
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				// TransferLocalRef hands the local reference from the field read to the wrapper,
				// which then releases it, so no local reference is left behind here.
				return global::Java.Lang.Object.GetObject<global::Java.Util.EnumSet> (__v.Handle, JniHandleOwnership.TransferLocalRef);			}
			set {
				const string __id = "formats.Ljava/util/EnumSet;";
			// This local reference is only needed for the duration of the SetValue call.
			IntPtr native_value = global::Android.Runtime.JNIEnv.ToLocalJniHandle (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					// The Java field keeps its own reference to the object, so deleting the local
					// one here frees a slot in the local reference table without clearing the
					// field.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/field[@name='isTest']"
		[global::Android.Runtime.Register ("isTest")]
		public bool IsTest {
			get {
				// Z is the JNI descriptor for a Java boolean, so the value is read and written
				// directly with no handle to manage.
				const string __id = "isTest.Z";
				var __v = _members.InstanceFields.GetBooleanValue (__id, this);
				return __v;
			}
			set {
				const string __id = "isTest.Z";
				try {
					_members.InstanceFields.SetValue (__id, this, value);
				} finally {
				}
			}
		}

		// Metadata.xml XPath field reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/field[@name='appId']"
		[global::Android.Runtime.Register ("appId")]
		public string AppId {
			get {
				const string __id = "appId.Ljava/lang/String;";
				var __v = _members.InstanceFields.GetObjectValue (__id, this);
				// GetString copies the Java string into a managed string and frees the local
				// reference it was given.
				return global::Android.Runtime.JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);			}
			set {
				const string __id = "appId.Ljava/lang/String;";
			// NewString creates a new Java string, and that local reference must be deleted in the
			// finally block below.
			IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					_members.InstanceFields.SetValue (__id, this, new global::Java.Interop.JniObjectReference (native_value));
				} finally {
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Handle of the Java class object, taken from the peer type that _members has resolved.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Exposing _members lets the runtime resolve members against this Java class for this
		/// type.
		/// </summary>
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
		/// Pairs the JNI class name with the managed type; every field and method ID in this class
		/// is looked up through this table.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/five_corp/ad/FiveAdConfig", typeof (FiveAdConfig));

		/// <summary>
		/// Used by the runtime to wrap a Java instance that already exists, with transfer saying
		/// who owns javaReference.
		/// </summary>
		protected FiveAdConfig (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/constructor[@name='FiveAdConfig' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe FiveAdConfig (string p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle is already set when the runtime is activating this peer for a
			// Java-created instance, and in that case no second Java object may be built.
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p0 = global::Android.Runtime.JNIEnv.NewString (p0);
			try {
				// A single JNI argument holds the Java string for the one-parameter constructor.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue (native_p0);
				// Passing the runtime type lets a managed subclass have its own Java type
				// allocated instead of the base class.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", ((object) this).GetType (), __args);
				// The handle is bound before FinishCreateInstance runs the constructor, so calls
				// from the Java constructor into overridden methods can find this managed
				// instance.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				// The constructor has finished using the string argument, so its local reference
				// can be released.
				global::Android.Runtime.JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Cached marshaling delegate, built on first request by the handler that the Register
		/// attribute names.
		/// </summary>
		static Delegate cb_getFiveAdAgeRating;
#pragma warning disable 0169
		static Delegate GetGetFiveAdAgeRatingHandler ()
		{
			if (cb_getFiveAdAgeRating == null)
				cb_getFiveAdAgeRating = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetFiveAdAgeRating);
			return cb_getFiveAdAgeRating;
		}

		/// <summary>
		/// Java calls into this when the getter is overridden in a managed subclass, and
		/// DoNotTransfer leaves ownership of native__this with the JNI caller.
		/// </summary>
		static IntPtr n_GetFiveAdAgeRating (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Five_corp.AD.FiveAdConfig __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The returned object is given back to Java as a new local reference.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.FiveAdAgeRating);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Five_corp.AD.FiveAdAgeRating FiveAdAgeRating {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/method[@name='getFiveAdAgeRating' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getFiveAdAgeRating", "()Lcom/five_corp/ad/FiveAdAgeRating;", "GetGetFiveAdAgeRatingHandler")]
			get {
				const string __id = "getFiveAdAgeRating.()Lcom/five_corp/ad/FiveAdAgeRating;";
				try {
					// InvokeVirtual uses a nonvirtual call when the runtime type is a managed
					// subclass, so a base call from an override does not loop back through
					// n_GetFiveAdAgeRating.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetObject returns the existing managed peer when there is one, and otherwise
					// creates a wrapper that takes ownership of the local reference.
					return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdAgeRating> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getNeedChildDirectedTreatment;
#pragma warning disable 0169
		static Delegate GetGetNeedChildDirectedTreatmentHandler ()
		{
			if (cb_getNeedChildDirectedTreatment == null)
				cb_getNeedChildDirectedTreatment = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNeedChildDirectedTreatment);
			return cb_getNeedChildDirectedTreatment;
		}

		static IntPtr n_GetNeedChildDirectedTreatment (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Five_corp.AD.FiveAdConfig __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The same bridge as n_GetFiveAdAgeRating, for the child-directed treatment getter.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.NeedChildDirectedTreatment);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Five_corp.AD.NeedChildDirectedTreatment NeedChildDirectedTreatment {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/method[@name='getNeedChildDirectedTreatment' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getNeedChildDirectedTreatment", "()Lcom/five_corp/ad/NeedChildDirectedTreatment;", "GetGetNeedChildDirectedTreatmentHandler")]
			get {
				const string __id = "getNeedChildDirectedTreatment.()Lcom/five_corp/ad/NeedChildDirectedTreatment;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedChildDirectedTreatment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		static Delegate cb_getNeedGdprNonPersonalizedAdsTreatment;
#pragma warning disable 0169
		static Delegate GetGetNeedGdprNonPersonalizedAdsTreatmentHandler ()
		{
			if (cb_getNeedGdprNonPersonalizedAdsTreatment == null)
				cb_getNeedGdprNonPersonalizedAdsTreatment = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_GetNeedGdprNonPersonalizedAdsTreatment);
			return cb_getNeedGdprNonPersonalizedAdsTreatment;
		}

		static IntPtr n_GetNeedGdprNonPersonalizedAdsTreatment (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Five_corp.AD.FiveAdConfig __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The same bridge again, for the GDPR non-personalized ads getter.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.NeedGdprNonPersonalizedAdsTreatment);
		}
#pragma warning restore 0169

		public virtual unsafe global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment NeedGdprNonPersonalizedAdsTreatment {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/method[@name='getNeedGdprNonPersonalizedAdsTreatment' and count(parameter)=0]"
			[global::Android.Runtime.Register ("getNeedGdprNonPersonalizedAdsTreatment", "()Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;", "GetGetNeedGdprNonPersonalizedAdsTreatmentHandler")]
			get {
				const string __id = "getNeedGdprNonPersonalizedAdsTreatment.()Lcom/five_corp/ad/NeedGdprNonPersonalizedAdsTreatment;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.NeedGdprNonPersonalizedAdsTreatment> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}

		/// <summary>
		/// Cached delegate for the bridge to the Java method a, built on the first call to
		/// GetAHandler.
		/// </summary>
		static Delegate cb_a;
#pragma warning disable 0169
		static Delegate GetAHandler ()
		{
			if (cb_a == null)
				cb_a = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_Z) n_A);
			return cb_a;
		}

		/// <summary>
		/// A Java boolean passes across JNI as a value, so no handle conversion or reference
		/// cleanup is needed.
		/// </summary>
		static bool n_A (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Five_corp.AD.FiveAdConfig __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.A ();
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/method[@name='a' and count(parameter)=0]"
		[global::Android.Runtime.Register ("a", "()Z", "GetAHandler")]
		public virtual unsafe bool A ()
		{
			const string __id = "a.()Z";
			try {
				// The ()Z signature in __id means the Java method a takes no arguments and returns
				// a boolean.
				var __rm = _members.InstanceMethods.InvokeVirtualBooleanMethod (__id, this, null);
				return __rm;
			} finally {
			}
		}

		static Delegate cb_deepCopy;
#pragma warning disable 0169
		static Delegate GetDeepCopyHandler ()
		{
			if (cb_deepCopy == null)
				cb_deepCopy = JNINativeWrapper.CreateDelegate ((_JniMarshal_PP_L) n_DeepCopy);
			return cb_deepCopy;
		}

		static IntPtr n_DeepCopy (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Five_corp.AD.FiveAdConfig __this = global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The DeepCopy result from the managed override goes back to Java as a new local
			// reference.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.DeepCopy ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/class[@name='FiveAdConfig']/method[@name='deepCopy' and count(parameter)=0]"
		[global::Android.Runtime.Register ("deepCopy", "()Lcom/five_corp/ad/FiveAdConfig;", "GetDeepCopyHandler")]
		public virtual unsafe global::Com.Five_corp.AD.FiveAdConfig DeepCopy ()
		{
			const string __id = "deepCopy.()Lcom/five_corp/ad/FiveAdConfig;";
			try {
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// The copy comes back from Java and is wrapped as a FiveAdConfig peer that owns
				// the returned local reference.
				return global::Java.Lang.Object.GetObject<global::Com.Five_corp.AD.FiveAdConfig> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

	}
}
