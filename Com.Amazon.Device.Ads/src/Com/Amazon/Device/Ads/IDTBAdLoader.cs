using Android.Runtime;
using Java.Interop;
using System;


namespace Com.Amazon.Device.Ads {
    // Metadata.xml XPath interface reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']"
    [Register ("com/amazon/device/ads/DTBAdLoader", "", "Com.Amazon.Device.Ads.IDTBAdLoaderInvoker")]
    public interface IDTBAdLoader : global::Android.Runtime.IJavaObject, IDisposable, IJavaPeerable {
        /// <summary>
        /// Read-only mirror of the Java getSlotGroupName getter; the binding exposes no C# setter
        /// here. The group is changed only through SetSlotGroup, so reading this back shows what
        /// the Java loader currently holds. A null Java string reaches C# as null, so callers
        /// should not assume a value before a slot group has been set.
        /// </summary>
        string SlotGroupName {
            // The JNI signature "()Ljava/lang/String;" must match the Java getSlotGroupName method
            // exactly: no arguments and a String result. The connector text names a handler method
            // on IDTBAdLoaderInvoker inside the Garvivik.Client.Droid.AmazonPublisherServices
            // assembly. If that type, the handler or the assembly is renamed without updating this
            // string, the runtime cannot find the handler when binding the method, even though the
            // C# still compiles. The other members of this interface follow the same pattern, so
            // keep every Register string in step with the invoker.
            [Register ("getSlotGroupName", "()Ljava/lang/String;", "GetGetSlotGroupNameHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
            get;
        }

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='loadAd' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdCallback']]"
        [Register ("loadAd", "(Lcom/amazon/device/ads/DTBAdCallback;)V", "GetLoadAd_Lcom_amazon_device_ads_DTBAdCallback_Handler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void LoadAd (IDTBAdCallback p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='loadSmartBanner' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdCallback']]"
        [Register ("loadSmartBanner", "(Lcom/amazon/device/ads/DTBAdCallback;)V", "GetLoadSmartBanner_Lcom_amazon_device_ads_DTBAdCallback_Handler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void LoadSmartBanner (IDTBAdCallback p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='pauseAutoRefresh' and count(parameter)=0]"
        [Register ("pauseAutoRefresh", "()V", "GetPauseAutoRefreshHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void PauseAutoRefresh ();

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='putCustomTarget' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
        [Register ("putCustomTarget", "(Ljava/lang/String;Ljava/lang/String;)V", "GetPutCustomTarget_Ljava_lang_String_Ljava_lang_String_Handler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void PutCustomTarget (string p0, string p1);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='resumeAutoRefresh' and count(parameter)=0]"
        [Register ("resumeAutoRefresh", "()V", "GetResumeAutoRefreshHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void ResumeAutoRefresh ();

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='setAutoRefresh' and count(parameter)=0]"
        [Register ("setAutoRefresh", "()V", "GetSetAutoRefreshHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void SetAutoRefresh ();

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='setAutoRefresh' and count(parameter)=1 and parameter[1][@type='int']]"
        [Register ("setAutoRefresh", "(I)V", "GetSetAutoRefresh_IHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void SetAutoRefresh (int p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='setSizes' and count(parameter)=1 and parameter[1][@type='com.amazon.device.ads.DTBAdSize...']]"
        [Register ("setSizes", "([Lcom/amazon/device/ads/DTBAdSize;)V", "GetSetSizes_arrayLcom_amazon_device_ads_DTBAdSize_Handler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void SetSizes (params DTBAdSize[] p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='setSlotGroup' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
        [Register ("setSlotGroup", "(Ljava/lang/String;)V", "GetSetSlotGroup_Ljava_lang_String_Handler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void SetSlotGroup (string p0);

        // Metadata.xml XPath method reference: path="/api/package[@name='com.amazon.device.ads']/interface[@name='DTBAdLoader']/method[@name='stop' and count(parameter)=0]"
        [Register ("stop", "()V", "GetStopHandler:Com.Amazon.Device.Ads.IDTBAdLoaderInvoker, Garvivik.Client.Droid.AmazonPublisherServices")]
        void Stop ();
    }
}
