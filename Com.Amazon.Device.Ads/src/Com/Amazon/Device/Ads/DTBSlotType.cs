/*
 * Wraps the Java enum DTBSlotType for .NET code. Only the internal handle constructor is exposed,
 * so no constants can be read from this wrapper.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBSlotType']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBSlotType", DoNotGenerateAcw=true)]
	public sealed class DTBSlotType : global::Java.Lang.Enum {
		internal DTBSlotType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
