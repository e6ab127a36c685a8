/*
 * Binds the Java interface com/five_corp/ad/FiveAdLoadListener as a .NET interface with one
 * callback, OnFiveAdLoad. Java reaches the callback through the handler getter on the named
 * invoker type, and passes one FiveAdInterface.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Five_corp.AD;

[global::Android.Runtime.Register ("com/five_corp/ad/FiveAdLoadListener", "", "Com.Five_corp.AD.IFiveAdLoadListenerInvoker")]
public interface IFiveAdLoadListener : IJavaObject, IDisposable, IJavaPeerable {

	[global::Android.Runtime.Register ("onFiveAdLoad", "(Lcom/five_corp/ad/FiveAdInterface;)V", "GetOnFiveAdLoad_Lcom_five_corp_ad_FiveAdInterface_Handler:Com.Five_corp.AD.IFiveAdLoadListenerInvoker, Garvivik.Client.Droid.FiveAd")]
	void OnFiveAdLoad (IFiveAdInterface p0);
}
