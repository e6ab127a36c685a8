using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Socdm.D.Adgeneration.Nativead {

	/// <java-name>com/socdm/d/adgeneration/nativead/ADGImage</java-name>
	[global::Android.Runtime.Register ("com/socdm/d/adgeneration/nativead/ADGImage", DoNotGenerateAcw=true)]
	public class ADGImage : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/socdm/d/adgeneration/nativead/ADGImage", typeof (ADGImage));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected ADGImage (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
