/*
 * Loads ads from the Five SDK as a custom layout. BeginLoadAdvertisement reports Loading,
 * initializes the SDK once per process and starts an asynchronous load. The listener turns a
 * successful load into a FiveRenderer through RequestRendering and turns an error into Failed.
 * Received is raised only by the renderer, after the ad view has been added to the container.
 */
using System;
using System.Drawing;
using Android.Content;
using Com.Five_corp.AD;
using Java.Util;
using Garvivik.Client.Droid.Views.Helpers;
// ReSharper disable UselessEscapeSequence

namespace Garvivik.Client.Droid.Advertisement
{
    public class FiveAdvertisementProvider : AdvertisementProvider
    {
        private const string _fiveAppId = "YOUR_FIVE_APP_ID";
        private const string _fiveSlotId = "YOUR_FIVE_SLOT_ID";

        public override string ProviderName => "FiveAd";

        /// <summary>
        /// Shared by all instances; once set, later loads skip building the config.
        /// </summary>
        private static bool _configured = false;

        private static void Configure(Context context)
        {
            if (_configured)
            {
                return;
            }

            var config = new FiveAdConfig(_fiveAppId)
            {
                Formats = EnumSet.Of(FiveAdFormat.CustomLayout),
                // 本番用広告を表示することを設定
                IsTest = false,
            };

            // 初期化
            if (!FiveAd.IsInitialized)
            {
                // The SDK's own flag is checked as well, so an SDK that is already initialized is
                // not initialized again.
                FiveAd.Initialize(context, config);
            }

            _configured = true;
        }

        public override void BeginLoadAdvertisement(Size adSize, Context context)
        {
            RaiseStatusChanged(ProviderState.Loading);

            Configure(context);

            // The listener carries adSize so the renderer can later scale against the requested
            // width.
            var ad = new FiveAdCustomLayout(context, _fiveSlotId, (int) ViewHelper.DipToPixels(adSize.Width))
            {
                Listener = new FiveListener(this, adSize),
            };
            ad.LoadAdAsync();
        }

        /// <summary>
        /// Nothing is released here; the service removes the ad view when it clears the container's
        /// children.
        /// </summary>
        public override void UnloadAdvertisement()
        {
        }

        /// <summary>
        /// Derives from Java.Lang.Object because in Xamarin.Android a managed class that implements
        /// a Java listener interface must be a Java peer.
        /// </summary>
        private class FiveListener : Java.Lang.Object, IFiveAdListener
        {
            private readonly FiveAdvertisementProvider _parent;
            private readonly Size _adSize;

            public FiveListener(FiveAdvertisementProvider parent, Size adSize)
            {
                _parent = parent;
                _adSize = adSize;
            }

            public void OnFiveAdClick(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdClose(IFiveAdInterface p0)
            {
            }

            /// <summary>
            /// Failed makes the service move on to the next provider in its queue.
            /// </summary>
            public void OnFiveAdError(IFiveAdInterface p0, FiveAdListenerErrorCode p1)
            {
                Logger.Warn($"Error code: {p1}");
                _parent.RaiseStatusChanged(ProviderState.Failed);
            }

            public void OnFiveAdImpressionImage(IFiveAdInterface p0)
            {
            }

            /// <summary>
            /// The loaded ad goes to the renderer; the status does not change until rendering
            /// succeeds.
            /// </summary>
            public void OnFiveAdLoad(IFiveAdInterface p0)
            {
                _parent.RequestRendering(new FiveRenderer(_parent, _adSize, p0));
            }

            public void OnFiveAdPause(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdRecover(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdReplay(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdResume(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdStall(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdStart(IFiveAdInterface p0)
            {
            }

            public void OnFiveAdViewThrough(IFiveAdInterface p0)
            {
            }
        }

        private class FiveRenderer : IAdvertisementRenderer
        {
            private readonly FiveAdvertisementProvider _parent;
            private readonly Size _adSize;
            private readonly IFiveAdInterface _fiveAdInterface;

            public FiveRenderer(FiveAdvertisementProvider parent, Size adSize, IFiveAdInterface fiveAdInterface)
            {
                _parent = parent;
                _adSize = adSize;
                _fiveAdInterface = fiveAdInterface;
            }

            public void RenderAd(Android.Widget.FrameLayout adView, Context context)
            {
                try
                {
                    // The cast expects the loaded ad to be a FiveAdCustomLayout; any other type
                    // throws and ends in the catch below as Failed.
                    var fiveAdCustomLayout = (FiveAdCustomLayout) _fiveAdInterface;

                    // 独自のadView初期化
                    fiveAdCustomLayout.LayoutParameters =
                        new Android.Widget.FrameLayout.LayoutParams(
                            Android.Views.ViewGroup.LayoutParams.WrapContent,
                            Android.Views.ViewGroup.LayoutParams.WrapContent)
                        {
                            Gravity = Android.Views.GravityFlags.Center,
                        };

                    // 広告を敷地に合わせてスケール変更
                    fiveAdCustomLayout.ScaleX = fiveAdCustomLayout.ScaleY =
                        adView.Width.PixelsToDp() / _adSize.Width;

                    /* FiveAdCustomLayoutViewを表示 */
                    adView.AddView(fiveAdCustomLayout);

                    // The view has been added and scaled by container width in dp over the
                    // requested width, so a 640 dp container with a request 320 wide doubles the
                    // ad.
                    _parent.RaiseStatusChanged(ProviderState.Received);
                }
                catch (Exception ex)
                {
                    // Any failure while attaching reports Failed, so rotation moves on, and sends
                    // a problem report with the exception.
                    Logger.Error(ex);

                    _parent.RaiseStatusChanged(ProviderState.Failed);
                    Garvivik.Client.Diagnostics.ProblemReport.Send(Shared.ProblemReportCategory.ShowAdvertisement, "Failed to RenderAd",
                        null, null, ex);
                }
            }
        }
    }
}
