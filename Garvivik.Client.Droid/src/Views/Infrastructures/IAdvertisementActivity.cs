/*
 * Describes an activity that can show or hide ads, giving access to its resume and pause streams,
 * the ad container view and its advertisement service. The two default methods replace or clear
 * the service, disposing the old one first.
 */
using System;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Advertisement;

namespace Garvivik.Client.Droid.Views.Infrastructures
{
    /// <summary>
    /// 広告の表示、消去を可能とするActivityのインターフェイスです
    /// </summary>
    public interface IAdvertisementActivity
    {
        IObservable<ActivityOnResumeArgs> OnResumeAsObservable { get; }

        IObservable<ActivityOnPauseArgs> OnPauseAsObservable { get; }

        AdvertisementService AdvertisementService { get; protected set; }

        FrameLayout GetAdView();

        void AddToLifetimeCleanable(IDisposable disposable);

        /// <summary>
        /// 広告の表示、非表示を制御するオブジェクトをセットします
        /// </summary>
        void SetAdvertisementService([NotNull] AdvertisementService service)
        {
            // As default interface members, these methods can be called only through a reference
            // typed as IAdvertisementActivity.
            AdvertisementService?.Dispose();
            AdvertisementService = service;
        }

        /// <summary>
        /// 広告を表示しない設定にします
        /// </summary>
        void ClearAdvertisementService()
        {
            AdvertisementService?.Dispose();
            AdvertisementService = null;
        }
    }
}
