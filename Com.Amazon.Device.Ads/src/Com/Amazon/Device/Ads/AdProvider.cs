/*
 * Declares two managed interfaces that stand for Java interfaces. Managed code can call a Java
 * object through them, and a managed class can implement them so that Java calls it back.
 * IAdProvider takes part in a bid exchange: it is told when a bid is requested with a map, and
 * when a DTBAdResponse comes back. It can say whether two strings and a response match, and it is
 * handed a ViewGroup and rendering objects in TakeOwnership. IDTBAdCallback receives the outcome
 * of a load, either a DTBAdResponse on success or an AdError on failure. Each Register attribute
 * ties a member to a Java method name and its JNI signature, plus a connector string naming the
 * handler getter and invoker type the Android runtime resolves, so those strings must stay exact.
 * Object parameters are nullable because Java may pass null for any of them, and java.util.Map
 * arrives as an IDictionary of Java objects.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Com.Amazon.Device.Ads
{
	// Metadata.xml XPath interface reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']"
	[Register ("com/amazon/device/ads/AdProvider", "", "Com.Amazon.Device.Ads.IAdProviderInvoker")]
	public interface IAdProvider : IJavaObject, IDisposable, IJavaPeerable
	{
		/// <summary>
		/// Only a getter is registered, so Java's getFlavor() appears as a read-only property. Its
		/// signature ()Ljava/lang/String; means no arguments and a java.lang.String result, which
		/// reaches managed code as a string.
		/// </summary>
		string Flavor {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='getFlavor' and count(parameter)=0]"
			[Register ("getFlavor", "()Ljava/lang/String;", "GetGetFlavorHandler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='getProprietaryKeys' and count(parameter)=0]"
		[Register ("getProprietaryKeys", "()[Ljava/lang/String;", "GetGetProprietaryKeysHandler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		string[] GetProprietaryKeys ();

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='matches' and count(parameter)=3 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='com.amazon.device.ads.DTBAdResponse']]"
		[Register ("matches", "(Ljava/lang/String;Ljava/lang/String;Lcom/amazon/device/ads/DTBAdResponse;)Z", "GetMatches_Ljava_lang_String_Ljava_lang_String_Lcom_amazon_device_ads_DTBAdResponse_Handler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		bool Matches (string? p0, string? p1, DTBAdResponse? p2);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='onBidRequested' and count(parameter)=1 and parameter[1][@type='java.util.Map']]"
		[Register ("onBidRequested", "(Ljava/util/Map;)V", "GetOnBidRequested_Ljava_util_Map_Handler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		void OnBidRequested (IDictionary<string, Java.Lang.Object?>? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='onBidResponse' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdResponse']]"
		[Register ("onBidResponse", "(Lcom/amazon/device/ads/DTBAdResponse;)V", "GetOnBidResponse_Lcom_amazon_device_ads_DTBAdResponse_Handler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		void OnBidResponse (DTBAdResponse? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='AdProvider']/method[@name='takeOwnership' and count(parameter)=5 and parameter[1][@type='android.view.ViewGroup'] and parameter[2][@type='com.amazon.device.ads.DTBAdResponse'] and parameter[3][@type='com.amazon.device.ads.DTBRendererObserver'] and parameter[4][@type='com.amazon.device.ads.DTBRenderer'] and parameter[5][@type='java.util.Map']]"
		[Register ("takeOwnership", "(Landroid/view/ViewGroup;Lcom/amazon/device/ads/DTBAdResponse;Lcom/amazon/device/ads/DTBRendererObserver;Lcom/amazon/device/ads/DTBRenderer;Ljava/util/Map;)V", "GetTakeOwnership_Landroid_view_ViewGroup_Lcom_amazon_device_ads_DTBAdResponse_Lcom_amazon_device_ads_DTBRendererObserver_Lcom_amazon_device_ads_DTBRenderer_Ljava_util_Map_Handler:Com.Amazon.Device.Ads.IAdProviderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		void TakeOwnership (Android.Views.ViewGroup? p0, DTBAdResponse? p1, DTBRendererObserver? p2, DTBRenderer? p3, IDictionary<string, Java.Lang.Object?>? p4);
	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdCallback']"
	[Register ("com/amazon/device/ads/DTBAdCallback", "", "Com.Amazon.Device.Ads.IDTBAdCallbackInvoker")]
	public interface IDTBAdCallback : IJavaObject, IDisposable, IJavaPeerable
	{

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdCallback']/method[@name='onFailure' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.AdError']]"
		[Register ("onFailure", "(Lcom/amazon/device/ads/AdError;)V", "GetOnFailure_Lcom_amazon_device_ads_AdError_Handler:Com.Amazon.Device.Ads.IDTBAdCallbackInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		void OnFailure (AdError? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdCallback']/method[@name='onSuccess' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdResponse']]"
		[Register ("onSuccess", "(Lcom/amazon/device/ads/DTBAdResponse;)V", "GetOnSuccess_Lcom_amazon_device_ads_DTBAdResponse_Handler:Com.Amazon.Device.Ads.IDTBAdCallbackInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
		void OnSuccess (DTBAdResponse? p0);
	}
}
