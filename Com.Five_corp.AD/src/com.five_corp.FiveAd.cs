namespace Com.Five_corp.AD {

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']"
	[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdListener", "", "Com.Five_corp.AD.IFiveAdListenerInvoker")]
	public interface IFiveAdListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {


		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdClick' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdClick", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdClick (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdClose' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdClose", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdClose (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdError' and count(parameter)=2 and parameter[1][@type='com.five_corp.ad.FiveAdInterface'] and parameter[2][@type='com.five_corp.ad.FiveAdListener.ErrorCode']]"
		[global::Android.Runtime.Register ("onFiveAdError", "(Lcom/five_corp/ad/FiveAdInterface;Lcom/five_corp/ad/FiveAdListener$ErrorCode;)V", "GetOnFiveAdError_Lcom_five_corp_ad_FiveAdInterface_Lcom_five_corp_ad_FiveAdListener_ErrorCode_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdError (global::Com.Five_corp.AD.IFiveAdInterface p0, global::Com.Five_corp.AD.FiveAdListenerErrorCode p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdImpressionImage' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdImpressionImage", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdImpressionImage_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdImpressionImage (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdLoad' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdLoad", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdLoad (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdPause' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdPause", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdPause (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdRecover' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdRecover", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdRecover (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdReplay' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdReplay", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdReplay (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdResume' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdResume", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdResume (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdStall' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdStall", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdStall (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdStart' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdStart", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdStart (global::Com.Five_corp.AD.IFiveAdInterface p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='FiveAdListener']/method[@name='onFiveAdViewThrough' and count(parameter)=1 and parameter[1][@type='com.five_corp.ad.FiveAdInterface']]"
		[global::Android.Runtime.Register ("onFiveAdViewThrough", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdListenerInvoker, Garvivik.Client.Droid.FiveAd")]
		void OnFiveAdViewThrough (global::Com.Five_corp.AD.IFiveAdInterface p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='WebViewRequestInterceptor']"
	[global::Android.Runtime.Register ("com/five_corp/ad/WebViewRequestInterceptor", "", "Com.Five_corp.AD.IWebViewRequestInterceptorInvoker")]
	public interface IWebViewRequestInterceptor : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable {


		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='WebViewRequestInterceptor']/method[@name='shouldInterceptRequest' and count(parameter)=2 and parameter[1][@type='android.webkit.WebView'] and parameter[2][@type='android.webkit.WebResourceRequest']]"
		[global::Android.Runtime.Register ("shouldInterceptRequest", "(Landroid/webkit/WebView;Landroid/webkit/WebResourceRequest;)Landroid/webkit/WebResourceResponse;", "GetShouldInterceptRequest_Landroid_webkit_WebView_Landroid_webkit_WebResourceRequest_Handler:Com.Five_corp.AD.IWebViewRequestInterceptorInvoker, Garvivik.Client.Droid.FiveAd")]
		global::Android.Webkit.WebResourceResponse? ShouldInterceptRequest (global::Android.Webkit.WebView p0, global::Android.Webkit.IWebResourceRequest p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='com.five_corp.ad']/interface[@name='WebViewRequestInterceptor']/method[@name='shouldInterceptRequest' and count(parameter)=2 and parameter[1][@type='android.webkit.WebView'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("shouldInterceptRequest", "(Landroid/webkit/WebView;Ljava/lang/String;)Landroid/webkit/WebResourceResponse;", "GetShouldInterceptRequest_Landroid_webkit_WebView_Ljava_lang_String_Handler:Com.Five_corp.AD.IWebViewRequestInterceptorInvoker, Garvivik.Client.Droid.FiveAd")]
		global::Android.Webkit.WebResourceResponse? ShouldInterceptRequest (global::Android.Webkit.WebView p0, string? p1);

	}
}
