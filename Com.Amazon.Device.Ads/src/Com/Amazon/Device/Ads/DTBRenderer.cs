/*
 * Wraps the Java class DTBRenderer for .NET code. The constructor is protected and wraps a handle,
 * so managed subclasses can also be bound to existing Java objects.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBRenderer']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBRenderer", DoNotGenerateAcw=true)]
	public class DTBRenderer : global::Java.Lang.Object {
		protected DTBRenderer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
