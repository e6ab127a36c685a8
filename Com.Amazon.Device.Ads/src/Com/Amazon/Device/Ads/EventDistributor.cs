/*
 * Wraps the Java class EventDistributor for .NET code. The protected constructor lets the runtime,
 * or a subclass, wrap an existing Java object by its handle.
 */
using System;
using Android.Runtime;

namespace Com.Amazon.Device.Ads {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.amazon.device.ads']/class[@name='EventDistributor']"
	[global::Android.Runtime.Register ("com/amazon/device/ads/EventDistributor", DoNotGenerateAcw=true)]
	public class EventDistributor : global::Java.Lang.Object {
		protected EventDistributor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}
}
