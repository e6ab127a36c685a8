using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads
{
	/// <summary>
	/// This binds a Java enum. Its constructor is internal, so the only instances are the Java
	/// constants, such as PhoneBanner and TabletBanner.
	/// </summary>
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBBannerType", DoNotGenerateAcw=true)]
	public sealed class DTBBannerType : global::Java.Lang.Enum
	{
		/// <summary>
		/// Amazon DTBAdSize value for Phone Banner (320x50).
		/// </summary>

		[Register ("PHONE_BANNER")]
		public static global::Com.Amazon.Device.Ads.DTBBannerType PhoneBanner {
			get {
				// The static field is read on every access, and the returned local reference is
				// wrapped. The key must match the Java field name and type exactly.
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBBannerType> (_members.StaticFields.GetObjectValue ("PHONE_BANNER.Lcom/amazon/device/ads/DTBBannerType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Amazon DTBAdSize value for Tablet Banner (728x90).
		/// </summary>

		[Register ("TABLET_BANNER")]
		public static global::Com.Amazon.Device.Ads.DTBBannerType TabletBanner {
			get {
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBBannerType> (_members.StaticFields.GetObjectValue ("TABLET_BANNER.Lcom/amazon/device/ads/DTBBannerType;").Handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// This field is declared after the properties that use it. Static fields are initialized
		/// before their first use, so the order does not matter.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/amazon/device/ads/DTBBannerType", typeof (DTBBannerType));

		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		protected override IntPtr ThresholdClass {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType {
			get {
				return _members.ManagedPeerType;
			}
		}

		internal DTBBannerType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Static method created by xamarin based off java method .
		/// </summary>
		/// <remarks>
		/// str: a {@linkplain java.lang.String} that names the constant to be returned. throws java.lang.IllegalArgumentException if this enum type has no constant with the specified name throws java.lang.NullPointerException if the argument is null</remarks>
		/// <returns>No summary available in metadata.</returns>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBBannerType']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("valueOf", "(Ljava/lang/String;)Lcom/amazon/device/ads/DTBBannerType;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.DTBBannerType ValueOf (string? name)
		{
			IntPtr native_name = JNIEnv.NewString (name);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_name);
				// The name must be the Java constant, such as "PHONE_BANNER", not the C# property
				// name "PhoneBanner".
				global::Java.Interop.JniObjectReference __rm = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/amazon/device/ads/DTBBannerType;", __args);
				return global::Java.Lang.Object.GetObject<global::Com.Amazon.Device.Ads.DTBBannerType> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_name);
			}
		}

		/// <summary>
		/// Static method created by xamarin based off java method .
		/// </summary>
		/// <returns>No summary available in metadata.</returns>
		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBBannerType']/method[@name='values' and count(parameter)=0]"
		[Register ("values", "()[Lcom/amazon/device/ads/DTBBannerType;", "")]
		public static unsafe global::Com.Amazon.Device.Ads.DTBBannerType[] Values ()
		{
			try {
				global::Java.Interop.JniObjectReference __rm = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/amazon/device/ads/DTBBannerType;", null);
				// GetArray returns an untyped Array, which is why the cast is needed. The element
				// type passed must match the Java array type.
				return (global::Com.Amazon.Device.Ads.DTBBannerType[]) global::Android.Runtime.JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.Amazon.Device.Ads.DTBBannerType));
			} finally {
			}
		}
	}
}
