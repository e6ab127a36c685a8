/*
 * Host of an advertisement view. It supplies the ad frame, the advertisement service, resume and
 * pause events, and a place to register disposables tied to its lifetime.
 */
using System;
using System.Reactive;
using Garvivik.Client.Reactive;
using Android.Content.PM;
using Android.Gms.Ads;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Advertisement;

#nullable enable
namespace Garvivik.Client.Droid.Views.Infrastructures
{
    public interface IAdvertisementContainer
    {
        AdvertisementService AdvertisementService { get; protected set; }
        IObservable<Unit> OnResumeAsObservable { get; }
        IObservable<Unit> OnPauseAsObservable { get; }

        FrameLayout GetAdView();
        void AddToLifetimeCleanable(IDisposable disposable);
    }
}
