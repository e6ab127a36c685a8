/*
 * Wraps the Java enum AdType for .NET code. It exposes no constants or methods, only the handle
 * constructor the runtime uses to wrap existing instances.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='AdType']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/AdType", DoNotGenerateAcw=true)]
	public sealed class AdType : global::Java.Lang.Enum {
		internal AdType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
