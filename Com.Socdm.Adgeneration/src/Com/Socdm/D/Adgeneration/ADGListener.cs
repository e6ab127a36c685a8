/*
 * Lets .NET code call and subclass the Java listener ADGListener. Both callbacks forward through
 * _members as virtual JNI calls, so the Java object's implementation runs. Managed subclasses
 * override OnReceiveAd and OnFailedToReceiveAd to handle the events.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration {

	/// <java-name>com/socdm/d/adgeneration/ADGListener</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/ADGListener", DoNotGenerateAcw=true)]
	public abstract class ADGListener : global::Java.Lang.Object {
		/// <summary>
		/// One table for the whole class. It maps the JNI class name to ADGListener so that method
		/// lookups by name and signature hit the right Java class.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/ADGListener", typeof (ADGListener));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ADGListener (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// This maps to the Java no-argument constructor ()V. It passes IntPtr.Zero with
		/// DoNotTransfer to the base, so no existing handle is adopted here.
		/// </summary>
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public ADGListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
		}

		/// <java-name>onReceiveAd</java-name>
		[global::Android.Runtime.Register ("onReceiveAd", "()V", "")]
		public virtual unsafe void OnReceiveAd ()
		{
			// A virtual JNI call with no arguments, so Java dispatches to whichever implementation
			// the object's class has.
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onReceiveAd.()V", this, null);
		}

		/// <java-name>onFailedToReceiveAd</java-name>
		[global::Android.Runtime.Register ("onFailedToReceiveAd", "(Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;)V", "")]
		public virtual unsafe void OnFailedToReceiveAd (global::Com.Socdm.D.Adgeneration.ADGConsts.ADGErrorCode p0)
		{
			// The method takes one JNI argument, allocated on the stack for this call only.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null error code is sent as IntPtr.Zero, which Java receives as a null reference.
			// Otherwise the wrapper's own handle is passed.
			__args [0] = new JniArgumentValue ((p0 == null) ? IntPtr.Zero : ((global::Java.Lang.Object) p0).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("onFailedToReceiveAd.(Lcom/socdm/d/adgeneration/ADGConsts$ADGErrorCode;)V", this, __args);
		}
	}
}
