/*
 * Exposes the Java enum com/amazon/device/ads/MRAIDPolicy to managed code as a sealed
 * Java.Lang.Enum subclass, with one static property per constant plus the static valueOf and
 * values methods. All Java access goes through the static _members peer metadata. The properties
 * read static object fields by a "NAME.signature" id, and the methods invoke static methods by a
 * "name.signature" id. Instances are only produced by wrapping existing Java references through
 * the internal constructor, so managed code never creates a new constant.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='MRAIDPolicy']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/MRAIDPolicy", DoNotGenerateAcw=true)]
	public sealed class MRAIDPolicy : global::Java.Lang.Enum {

		[global::Android.Runtime.Register ("AUTO_DETECT")]
		public static global::Com.Amazon.Device.Ads.MRAIDPolicy AutoDetect {
			get {
				// Each read fetches the Java static field again. GetObjectValue returns a local
				// reference, and TransferLocalRef hands its release to the wrapper lookup. The !
				// assumes the field is never null.
				const string __id = "AUTO_DETECT.Lcom/amazon/device/ads/MRAIDPolicy;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		[global::Android.Runtime.Register ("CUSTOM")]
		public static global::Com.Amazon.Device.Ads.MRAIDPolicy Custom {
			get {
				const string __id = "CUSTOM.Lcom/amazon/device/ads/MRAIDPolicy;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		[global::Android.Runtime.Register ("DFP")]
		public static global::Com.Amazon.Device.Ads.MRAIDPolicy Dfp {
			get {
				const string __id = "DFP.Lcom/amazon/device/ads/MRAIDPolicy;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		[global::Android.Runtime.Register ("MOPUB")]
		public static global::Com.Amazon.Device.Ads.MRAIDPolicy Mopub {
			get {
				const string __id = "MOPUB.Lcom/amazon/device/ads/MRAIDPolicy;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		[global::Android.Runtime.Register ("NONE")]
		public static global::Com.Amazon.Device.Ads.MRAIDPolicy None {
			get {
				const string __id = "NONE.Lcom/amazon/device/ads/MRAIDPolicy;";
				var __v = _members.StaticFields.GetObjectValue (__id);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__v.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
		}

		/// <summary>
		/// A static readonly initializer, so it is set before any static member of the type runs,
		/// even though it appears after the properties that use it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/MRAIDPolicy", typeof (MRAIDPolicy));

		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='MRAIDPolicy']/constructor[@name='MRAIDPolicy' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='int']]"
		internal MRAIDPolicy (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='MRAIDPolicy']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/amazon/device/ads/MRAIDPolicy;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.MRAIDPolicy ValueOf (string? name)
		{
			// The name's local reference is freed in the finally, so it is released even when
			// Java's valueOf throws, as a Java enum does for an unknown or null name.
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				var __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/amazon/device/ads/MRAIDPolicy;", __args);
				// The returned local reference is taken over by GetObject through
				// TransferLocalRef.
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.MRAIDPolicy> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='MRAIDPolicy']/method[@name='values' and count(parameter)=0]"
		[global::Android.Runtime.Register ("values", "()[Lcom/amazon/device/ads/MRAIDPolicy;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.MRAIDPolicy[]? Values ()
		{
			const string __id = "values.()[Lcom/amazon/device/ads/MRAIDPolicy;";
			try {
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray converts the returned Java array into a new managed array and, with
				// TransferLocalRef, releases the Java reference; the finally block is empty.
				return (global::Com.Amazon.Device.Ads.MRAIDPolicy[]?) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Amazon.Device.Ads.MRAIDPolicy));
			} finally {
			}
		}

	}
}
