/*
 * Wraps a Java video object built from a JSON object and exposes its single string value, Vasttag,
 * to managed code. Construction follows the same sequence of start, bind handle and finish, and
 * n_GetVasttag lets Java reach a managed override of the getter.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGVideo</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGVideo", DoNotGenerateAcw=true)]
	public class ADGVideo : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGVideo", typeof (ADGVideo));

		/// <summary>
		/// Built lazily by GetGetVasttagHandler and then reused for every later request.
		/// </summary>
		static Delegate cb_getVasttag;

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

		protected ADGVideo (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "(Lorg/json/JSONObject;)V", "")]
		public unsafe ADGVideo (global::Org.Json.JSONObject p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "(Lorg/json/JSONObject;)V";

			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null JSON argument reaches the Java constructor as a null reference instead of
				// failing here.
				__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
				var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			} finally {
				// Keeps p0 alive until the Java call has returned.
				GC.KeepAlive (p0);
			}
		}

		static Delegate GetGetVasttagHandler ()
		{
			if (cb_getVasttag == null)
				cb_getVasttag = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_L (n_GetVasttag));
			return cb_getVasttag;
		}

		static nint n_GetVasttag (nint jnienv, nint native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<ADGVideo> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result is copied into a new Java string, which is handed back as the
			// native return value.
			return JNIEnv.NewString (__this.Vasttag);
		}

		public virtual unsafe string Vasttag {
			/// <java-name>getVasttag</java-name>
			[Register ("getVasttag", "()Ljava/lang/String;", "GetGetVasttagHandler")]
			get {
				const string __id = "getVasttag.()Ljava/lang/String;";
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef releases the Java string's local reference once its contents
				// have been copied into a managed string.
				return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
		}
	}
}
