using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdType']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/AdType", DoNotGenerateAcw=true)]
	public sealed class AdType : global::Java.Lang.Enum {
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/AdType", typeof (AdType));

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		internal AdType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
