/*
 * Shows a banner ad in two stages: a header-bidding request through DTBAdRequest, then an ADG view
 * placed in the host layout. BeginLoadAdvertisement starts the bid. Its callback, on success or
 * failure, hands a Renderer to RequestRendering. The Renderer's RenderAd creates the ADG, attaches
 * the bid response if there is one, adds the ADG to the given FrameLayout and starts it. The
 * provider and its Renderer share _adg and _disposables: a set _adg blocks further loads, and
 * UnloadAdvertisement clears the subscriptions, stops the bid request and stops the ADG on the UI
 * dispatcher.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Com.Amazon.Device.Ads;
using Com.Five_corp.AD;
using Android.Gms.Ads;
using Com.Socdm.D.Adgeneration;
using JetBrains.Annotations;
using Java.Lang;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using AdError = Com.Amazon.Device.Ads.AdError;
using Exception = System.Exception;
using Object = Java.Lang.Object;
using Size = System.Drawing.Size;

namespace Garvivik.Client.Droid.Advertisement
{
    public class AdGenerationAdvertisementProvider : AdvertisementProvider
    {
        /// <summary>
        /// Set by Renderer.RenderAd rather than by this class; it stays non-null until the action
        /// dispatched by UnloadAdvertisement clears it.
        /// </summary>
        private ADG _adg;
        /// <summary>
        /// Replaced on each BeginLoadAdvertisement call that gets past the _adg check;
        /// UnloadAdvertisement does nothing while it is null.
        /// </summary>
        private DTBAdRequest _adLoader;
        private const string _tamAppId = "YOUR_TAM_APP_ID";
        private static string AdgLocationId => "YOUR_ADG_LOCATION_ID";

        #region 広告表示

        private static string TamSlotId => "YOUR_TAM_SLOT_ID";

        /// <summary>
        /// Holds the subscriptions to DTBAdCallback and AdListener events that are added to it, so
        /// clearing it on unload keeps late callbacks from rendering ads or changing the provider's
        /// state.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        /// <summary>
        /// Registers the app with the ad SDK and sets its MRAID options once per provider, before
        /// any request is built.
        /// </summary>
        public AdGenerationAdvertisementProvider(Context context)
        {
            AdRegistration.GetInstance(_tamAppId, context);
            AdRegistration.SetMRAIDSupportedVersions(new[] {"1.0", "2.0"});
            AdRegistration.MRAIDPolicy = MRAIDPolicy.Custom; // TAMで広告状況を伝えていると反応が遅れるので自前で伝える
        }

        public override string ProviderName => "AdGeneration";

        public override void BeginLoadAdvertisement(Size adSize, Context context)
        {
            // Once a Renderer has created an ADG, further load calls are ignored until
            // UnloadAdvertisement clears it; a bid still in flight without an ADG does not block a
            // new one.
            if (_adg != null) return;

            RaiseStatusChanged(ProviderState.Loading);

            try
            {
                _adLoader = new DTBAdRequest(context);
                // The bid asks for exactly the requested width and height under TamSlotId; the
                // Renderer later uses the same Size as the reference width for scaling.
                _adLoader.SetSizes(new DTBAdSize(adSize.Width, adSize.Height, TamSlotId));

                var callback = new DTBAdCallback();
                callback.Failed.SubscribeWeakOnOriginalThread(
                            x =>
                            {
                                Logger.Warn($"DTBAdCallback.Failed: {x.Code}: {x.Message}");
                                // A failed bid still renders: the Renderer gets a null response,
                                // so the ADG loads without header-bidding parameters.
                                RequestRendering(new Renderer(this, adSize, null));

                                // NoFill and InternalError are only logged; every other error code
                                // is also sent as a problem report.
                                if (x.Code != AdError.ErrorCode.NoFill && x.Code != AdError.ErrorCode.InternalError)
                                    ProblemReport.Send(ProblemReportCategory.ShowAdvertisement, $"DTBAdCallback.Failed: Code={x.Code} Message={x.Message}");
                            })
                        .AddTo(_disposables);

                // A successful bid passes its DTBAdResponse to the Renderer, which adds it to the
                // ADG as header-bidding parameters.
                callback.Succeeded.SubscribeWeakOnOriginalThread(x => { RequestRendering(new Renderer(this, adSize, x)); })
                        .AddTo(_disposables);

                // Both subscriptions are in place before LoadAd, so neither result can arrive
                // before it is observed.
                _adLoader.LoadAd(callback);
            }
            catch (Exception ex)
            {
                // Any exception while building or sending the request marks the provider Failed
                // and is reported; this path requests no Renderer.
                Logger.Error(ex);

                RaiseStatusChanged(ProviderState.Failed);
                ProblemReport.Send(ProblemReportCategory.ShowAdvertisement, "BeginLoadAdvertisement に失敗", null, null, ex);
            }
        }

        public override void UnloadAdvertisement()
        {
            if (_adLoader == null) return;

            // Subscriptions are cleared first, so callbacks caused by stopping the request or the
            // ADG no longer reach this provider.
            _disposables.Clear();
            _adLoader.Stop();
            _adLoader = null;

            if (_adg == null) return;

            // The ADG has been added to the host layout, so it is stopped and released on the UI
            // dispatcher; BeginLoadAdvertisement keeps returning early until this action has run
            // and set _adg to null.
            UIDispatcher.DispatchAndForget(
                () =>
                {
                    _adg.Stop();
                    _adg = null;
                });
        }

        /// <summary>
        /// Adapts the SDK's Java callback interface to observables; deriving from Java.Lang.Object
        /// lets the instance be handed to Java. The subjects are never completed, so subscribers
        /// stay attached until their subscriptions are disposed.
        /// </summary>
        private sealed class DTBAdCallback : Object, IDTBAdCallback
        {
            private readonly Subject<AdError> _failed = new Subject<AdError>();
            private readonly Subject<DTBAdResponse> _succeeded = new Subject<DTBAdResponse>();

            public IObservable<AdError> Failed => _failed;
            public IObservable<DTBAdResponse> Succeeded => _succeeded;

            public void OnFailure([NotNull] AdError error)
            {
                _failed.OnNext(error);
            }

            public void OnSuccess([NotNull] DTBAdResponse response)
            {
                _succeeded.OnNext(response);
            }
        }

        private sealed class AdListener : ADGListener
        {
            private readonly ADG _adg;
            private readonly Size _adDpSize;
            private readonly Subject<Unit> _adReceived = new Subject<Unit>();
            private readonly Subject<ADGConsts.ADGErrorCode> _failedToReceiveAd = new Subject<ADGConsts.ADGErrorCode>();

            public IObservable<Unit> AdReceived => _adReceived;
            public IObservable<ADGConsts.ADGErrorCode> FailedToReceiveAd => _failedToReceiveAd;

            public AdListener(ADG adg, Size adDpSize)
            {
                _adg = adg;
                _adDpSize = adDpSize;
            }

            public override void OnReceiveAd()
            {
                // Only an AdView as the ADG's first child gets its inner content scaled. For
                // example, if PixelsToDp gives 360 for the ADG width and the requested width is
                // 320, both scales become 1.125.
                if (_adg.GetChildAt(0) is AdView adView)
                {
                    var child = adView.GetChildAt(0);
                    if (child != null) child.ScaleX = child.ScaleY = _adg.Width.PixelsToDp() / (float) _adDpSize.Width;
                }

                // Emitted whether or not an AdView child was found.
                _adReceived.OnNext(Unit.Default);
            }

            public override void OnFailedToReceiveAd(ADGConsts.ADGErrorCode errorCode)
            {
                _failedToReceiveAd.OnNext(errorCode);
            }
        }

        /// <summary>
        /// Created by a bid callback with the requested size and either the bid response or null
        /// after a failed bid; RenderAd builds the ADG in the host layout and wires its events back
        /// into the provider's state.
        /// </summary>
        private sealed class Renderer : IAdvertisementRenderer
        {
            [NotNull] private readonly AdGenerationAdvertisementProvider _parent;
            private readonly Size _size;
            private readonly DTBAdResponse _response;
            /// <summary>
            /// Assigning a new subscription disposes the previous one, so at most one
            /// ChildViewAdded handler from this renderer is active.
            /// </summary>
            private readonly SerialDisposable _childViewAddedListener = new SerialDisposable();

            public Renderer([NotNull] AdGenerationAdvertisementProvider parent, Size size, DTBAdResponse response)
            {
                _parent = parent;
                _size = size;
                _response = response;
            }

            public void RenderAd(FrameLayout adView, Context context)
            {
                try
                {
                    // Writing the parent's _adg here is what makes later BeginLoadAdvertisement
                    // calls return early.
                    _parent._adg = new ADG(context) {LocationId = AdgLocationId};

                    _childViewAddedListener.Disposable = Observable
                                                         .FromEventPattern<ViewGroup.ChildViewAddedEventArgs>(
                                                             h => _parent._adg.ChildViewAdded += h,
                                                             h => _parent._adg.ChildViewAdded -= h)
                                                         .SubscribeWeakWithLogging(
                                                             x =>
                                                             {
                                                                 var adg = (ADG) x.Sender;
                                                                 var child = x.EventArgs.Child;

                                                                 // AdView children are left to
                                                                 // AdListener.OnReceiveAd, which scales the AdView's
                                                                 // own child once the ad arrives.
                                                                 if (child is AdView) return;

                                                                 // A RelativeLayout wrapping a FiveAdCustomLayout is
                                                                 // scaled as a whole by ADG width over requested
                                                                 // width, in the same way as the AdView case.
                                                                 if (child is RelativeLayout layout && layout.GetChildAt(0) is FiveAdCustomLayout)
                                                                 {
                                                                     layout.ScaleX = layout.ScaleY = adg.Width.PixelsToDp() / (float) _size.Width;
                                                                     return;
                                                                 }

                                                                 // Any other child makes the ADG take the host
                                                                 // FrameLayout's size as a free frame and scale by
                                                                 // host width over requested width; if PixelsToDp
                                                                 // gives a host width of 360 and the requested width
                                                                 // is 320, the scale is 1.125.
                                                                 adg.SetAdFrameSize(ADG.AdFrameSize.Free.SetSize((int) adView.Width.PixelsToDp(), (int) adView.Height.PixelsToDp()));
                                                                 adg.SetAdScale((double) (adView.Width.PixelsToDp() / _size.Width));
                                                             });

                    var adListener = new AdListener(_parent._adg, _size);
                    adListener.AdReceived.SubscribeWeakOnOriginalThread(_ => _parent.RaiseStatusChanged(ProviderState.Received))
                              .AddTo(_parent._disposables);

                    adListener.FailedToReceiveAd.SubscribeWeakOnOriginalThread(
                              x =>
                              {
                                  // These three codes are treated as final: the provider is marked
                                  // Failed and the ADG is not restarted.
                                  if (x == ADGConsts.ADGErrorCode.ExceedLimit
                                      || x == ADGConsts.ADGErrorCode.NeedConnection
                                      || x == ADGConsts.ADGErrorCode.NoAd)
                                  {
                                      Logger.Warn($"Error code: {x}; stop.");
                                      _parent.RaiseStatusChanged(ProviderState.Failed);
                                      return;
                                  }

                                  try
                                  {
                                      // Any other code restarts the ADG if it still exists; the
                                      // null check covers an unload that has already cleared _adg.
                                      Logger.Warn($"Error code: {x}; ADG will restart.");
                                      _parent._adg?.Start();

                                      // CommunicationError restarts without a problem report,
                                      // while other restarted codes are reported.
                                      if (x != ADGConsts.ADGErrorCode.CommunicationError)
                                          ProblemReport.Send(ProblemReportCategory.ShowAdvertisement, $"ADGListener.FailedToReceiveAd: ErrorCode={x}");
                                  }
                                  catch (Exception ex)
                                  {
                                      // If the restart itself throws, the provider gives up with
                                      // Failed and reports both the code and the exception.
                                      Logger.Error(ex);
                                      _parent.RaiseStatusChanged(ProviderState.Failed);
                                      ProblemReport.Send(ProblemReportCategory.ShowAdvertisement, $"ADGListener.FailedToReceiveAd: ErrorCode={x}; failed to restart.", null,
                                                         null, ex);
                                  }
                              })
                              .AddTo(_parent._disposables);

                    _parent._adg.AdListener = adListener;

                    // 公式通りにやると `ClassCastException` 飛んで来るのでダイレクトに呼ぶようにする。
                    if (_response != null) _parent._adg.AddHeaderBiddingParamsWithAmznAdResponse(_response);

                    adView.AddView(_parent._adg);

                    // 最初のリクエストを送らなくしておく。
                    _parent._adg.Pause();
                    _parent._adg.Start();
                }
                catch (Exception ex)
                {
                    // A failure anywhere in setup marks the provider Failed; if _adg was already
                    // assigned, it still blocks new loads until unload.
                    Logger.Error(ex);

                    _parent.RaiseStatusChanged(ProviderState.Failed);
                    ProblemReport.Send(ProblemReportCategory.ShowAdvertisement, "Failed to RenderAd.", null, null, ex);
                }
            }
        }

        #endregion 広告表示
    }
}
