/*
 * Exposes a Java click-listener class to managed code as an abstract base whose OnClickAd can be
 * overridden. When Java calls onClickAd, the runtime gets a delegate from GetOnClickAdHandler, and
 * n_OnClickAd finds the managed object and calls its override. The invoker subclass wraps Java
 * instances that have no managed subclass.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener", DoNotGenerateAcw=true)]
	public abstract class ADGNativeAdOnClickListener : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener", typeof (ADGNativeAdOnClickListener));

		static Delegate cb_onClickAd;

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

		protected ADGNativeAdOnClickListener (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe ADGNativeAdOnClickListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			const string __id = "()V";

			// Skips creation when a peer already exists, which happens when the object is
			// activated from the Java side.
			if (Handle != IntPtr.Zero)
				return;

			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		static Delegate GetOnClickAdHandler ()
		{
			if (cb_onClickAd == null)
				cb_onClickAd = JNINativeWrapper.CreateDelegate (new _JniMarshal_PP_V (n_OnClickAd));
			return cb_onClickAd;
		}

		/// <summary>
		/// Looks up the wrapper without taking ownership of the reference and dispatches to the
		/// managed OnClickAd, so a subclass override runs.
		/// </summary>
		static void n_OnClickAd (nint jnienv, nint native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<ADGNativeAdOnClickListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnClickAd ();
		}

		/// <java-name>onClickAd</java-name>
		[global::Android.Runtime.Register ("onClickAd", "()V", "GetOnClickAdHandler")]
		public virtual unsafe void OnClickAd ()
		{
			const string __id = "onClickAd.()V";
			// Dispatch depends on the object's runtime type. For a managed subclass, the Java
			// method of this class is called nonvirtually, so an override that calls base does not
			// loop back into itself.
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, null);
		}
	}

	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener", DoNotGenerateAcw=true)]
	internal class ADGNativeAdOnClickListenerInvoker : ADGNativeAdOnClickListener {
		/// <summary>
		/// Has its own member lookups for the same Java class, so the runtime matches against this
		/// concrete type rather than the abstract base.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGNativeAdOnClickListener", typeof (ADGNativeAdOnClickListenerInvoker));

		public ADGNativeAdOnClickListenerInvoker (nint handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
	}
}
