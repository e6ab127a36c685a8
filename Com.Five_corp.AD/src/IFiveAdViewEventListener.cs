/*
 * Binds the Java interface com/five_corp/ad/FiveAdViewEventListener as a .NET interface with ten
 * callbacks. Each callback takes the IFiveAdInterface that raised it and returns nothing. When
 * Java calls one of these methods on a managed implementation, the runtime finds the handler
 * getter named in that method's Register attribute on the invoker type. The runtime then routes
 * the call to the managed method. All ten callbacks share one argument type and one JNI signature,
 * so they differ only in their Java names and their handler getters.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD;

/// <summary>
/// The empty second argument is the usual form for an interface binding. The third argument names
/// the invoker type, which wraps Java objects that implement this interface when they reach managed
/// code.
/// </summary>
[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdViewEventListener", "", "Com.Five_corp.AD.IFiveAdViewEventListenerInvoker")]
public interface IFiveAdViewEventListener : IJavaObject, IDisposable, IJavaPeerable {

	/// <summary>
	/// Every method below follows the same rule. The first string is the Java method name. The JNI
	/// signature "(Lcom/five_corp/ad/FiveAdInterface;)V" means one FiveAdInterface argument and a
	/// void return. The third string names the handler getter, then the invoker type, then the
	/// assembly "Garvivik.Client.Droid.FiveAd". Renaming that assembly or the invoker breaks the
	/// lookup at runtime, not at compile time.
	/// </summary>
	[global::Android.Runtime.Register ("onFiveAdClick", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdClick_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdClick (IFiveAdInterface p0);

	/// <summary>
	/// The getter string follows a fixed pattern: "Get", then the C# method name, then the JNI
	/// argument type with slashes turned to underscores and the semicolon dropped, then "_Handler".
	/// For this method the result is GetOnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_Handler.
	/// </summary>
	[global::Android.Runtime.Register ("onFiveAdClose", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdClose_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdClose (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdImpression", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdImpression_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdImpression (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdPause", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdPause_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdPause (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdRecover", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdRecover_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdRecover (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdReplay", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdReplay_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdReplay (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdResume", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdResume_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdResume (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdStall", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdStall_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdStall (IFiveAdInterface p0);

	[global::Android.Runtime.Register ("onFiveAdStart", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdStart_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdStart (IFiveAdInterface p0);

	/// <summary>
	/// The Java name onFiveAdViewThrough becomes OnFiveAdViewThrough, and the getter string must
	/// keep that exact casing to be found.
	/// </summary>
	[global::Android.Runtime.Register ("onFiveAdViewThrough", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdViewThrough_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdViewEventListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdViewThrough (IFiveAdInterface p0);
}
