/*
 * Wraps the Java enum DTBLogLevel for .NET code. It has no members beyond the internal constructor
 * that wraps a Java handle the runtime already holds.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBLogLevel']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBLogLevel", DoNotGenerateAcw=true)]
	public sealed class DTBLogLevel : global::Java.Lang.Enum {
		internal DTBLogLevel (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
