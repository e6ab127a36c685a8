using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGData</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGData", DoNotGenerateAcw=true)]
	public class ADGData : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGData", typeof (ADGData));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ADGData (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
