using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBRenderer']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBRenderer", DoNotGenerateAcw=true)]
	public class DTBRenderer : global::Java.Lang.Object {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/DTBRenderer", typeof (DTBRenderer));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		protected DTBRenderer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
