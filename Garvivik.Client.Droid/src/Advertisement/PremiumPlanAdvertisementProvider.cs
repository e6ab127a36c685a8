/*
 * Shows a built-in premium plan banner as a house ad. BeginLoadAdvertisement requests rendering
 * synchronously. The renderer builds an ImageView from the cached drawable, sends a click to
 * analytics and the plan guidance screen, adds the view to the container and reports Received.
 * This provider raises no Failed status.
 */
using System.Drawing;
using Android.Content;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views;
using Garvivik.Client.Infrastructures.Tracking;
using CommonResources = Garvivik.Client.Droid.Resource;

namespace Garvivik.Client.Droid.Advertisement
{
    public class PremiumPlanAdvertisementProvider : AdvertisementProvider
    {
        public override string ProviderName => "Garvivik_PremiumPlan";

        /// <summary>
        /// Loaded once per provider instance and reused across renders.
        /// </summary>
        private Android.Graphics.Drawables.Drawable _adImage;
        private Android.Widget.ImageView _adImageView;

        public override void BeginLoadAdvertisement(Size adSize, Context context)
        {
            // A view still held from an earlier load counts as shown, so this returns without
            // raising any status.
            if (_adImageView != null)
            {
                return;
            }

            RaiseStatusChanged(ProviderState.Loading);

            RequestRendering(new Renderer(this));
        }

        public override void UnloadAdvertisement()
        {
            // Dropping the reference lets the next BeginLoadAdvertisement render a new view; the
            // service removes the old view when it clears the container.
            _adImageView = null;
        }

        private class Renderer : IAdvertisementRenderer
        {
            [NotNull]
            private readonly PremiumPlanAdvertisementProvider _parent;

            public Renderer([NotNull] PremiumPlanAdvertisementProvider parent)
            {
                _parent = parent;
            }

            public void RenderAd(Android.Widget.FrameLayout adView, Context context)
            {
                var p = _parent;
                if (p._adImage == null)
                {
                    // If Resources is null the drawable stays null, and a later render tries
                    // again.
                    p._adImage = context.Resources?.GetDrawable(CommonResources.Drawable.PremiumPlanBalloon, null);
                }

                _parent._adImageView = new Android.Widget.ImageView(context);
                _parent._adImageView.SetScaleType(Android.Widget.ImageView.ScaleType.FitCenter);
                _parent._adImageView.SetImageDrawable(_parent._adImage);
                _parent._adImageView.Click += (sender, e) =>
                {
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(
                        new HouseAdClicked("footer_premium_plan"));
                    context.StartActivity(new PlanGuidanceActivity.Args
                    {
                        IsExpired = false,
                        IsModal = true
                    }.ToIntent(context));
                };
                adView.AddView(_parent._adImageView);

                _parent.RaiseStatusChanged(ProviderState.Received);
            }
        }
    }
}
