/*
 * Wraps the Java class DTBRendererObserver for .NET code. Its only member is the protected
 * constructor that adopts a Java reference under the given ownership.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='DTBRendererObserver']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/DTBRendererObserver", DoNotGenerateAcw=true)]
	public class DTBRendererObserver : global::Java.Lang.Object {
		protected DTBRendererObserver (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
