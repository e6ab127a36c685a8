using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Observer {

	/// <java-name>com/socdm/d/adgeneration/observer/ADGMessage</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/observer/ADGMessage", DoNotGenerateAcw=true)]
	public class ADGMessage : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/observer/ADGMessage", typeof (ADGMessage));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ADGMessage (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
