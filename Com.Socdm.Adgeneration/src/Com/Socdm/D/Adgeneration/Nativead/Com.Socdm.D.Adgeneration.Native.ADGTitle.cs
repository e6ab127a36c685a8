/*
 * Wraps a Java title object built from a JSON object and gives managed code its text and an extra
 * value. The getters call into Java through the member lookups held in _members. The n_ handlers
 * carry Java calls to getText or getExt back to a managed override. Every getter needs the handle
 * that the constructor sets.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGTitle</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGTitle", DoNotGenerateAcw=true)]
	public class ADGTitle : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGTitle", typeof (ADGTitle));

		static Delegate cb_getExt;
		static Delegate cb_getText;

		internal static nint class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ADGTitle (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "(Lorg/json/JSONObject;)V", "")]
		public unsafe ADGTitle (global::Org.Json.JSONObject p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lorg/json/JSONObject;)V";

			// A nonzero handle means the peer already exists, as when Java created the object and
			// the managed side is being activated, so no second Java instance is made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				// The handle is bound between start and finish so the wrapper owns the new Java
				// instance before construction completes, and TransferLocalRef lets it release the
				// local reference.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps p0 reachable until the Java constructor returns, so its handle stays valid
				// for the whole call.
				GC.KeepAlive (p0);
			}
		}

		static Delegate GetGetExtHandler ()
		{
			if (cb_getExt == null)
				cb_getExt = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetExt));
			return cb_getExt;
		}

		/// <summary>
		/// Java reaches this when getExt runs on an object whose managed type overrides Ext. It
		/// finds the existing wrapper without taking ownership of the reference and returns a new
		/// local reference to the result.
		/// </summary>
		static nint n_GetExt (nint jnienv, nint native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<ADGTitle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Ext);
		}

		public virtual unsafe global::Java.Lang.Object Ext {
			/// <java-name>getExt</java-name>
			[Register ("getExt", "()Ljava/lang/Object;", "GetGetExtHandler")]
			get {
				const string __id = "getExt.()Ljava/lang/Object;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetTextHandler ()
		{
			if (cb_getText == null)
				cb_getText = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetText));
			return cb_getText;
		}

		static nint n_GetText (nint jnienv, nint native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<ADGTitle> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed text is copied into a new Java string that becomes the native return
			// value.
			return JNIEnv.NewString (__this.Text);
		}

		public virtual unsafe string Text {
			/// <java-name>getText</java-name>
			[Register ("getText", "()Ljava/lang/String;", "GetGetTextHandler")]
			get {
				const string __id = "getText.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
