/*
 * Shows a shop's external link as a tappable banner with an optional icon loaded from a URL and an
 * optional title, both coloured by the item. A tap opens the link in a custom tab. Each Update
 * replaces the content of the SerialDisposable. That disposes the previous call's click
 * subscription and cancels its pending icon load, so only the latest item's work stays active.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics.Domains.Shop;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Media;
using Garvivik.Shared.Disposables;
using System.Reactive.Disposables;

namespace Garvivik.Client.Droid.Views.Controls
{
    public class ShopExternalLink : FrameLayout
    {
        /// <summary>
        /// Holds one CompositeDisposable per Update; assigning a new one disposes the previous one.
        /// </summary>
        private readonly SerialDisposable _disposable = new SerialDisposable();

        public ShopExternalLink([NotNull] Context context) : base(context)
        {
            LayoutInflater.From(Context)
                .Inflate(Resource.Layout.ShopExternalLinkView, this, true);
        }

        public void Update(
            ShopExternalLinkItem item,
            ShopExternalLinkOpened trackEvent,
            IViewCaller viewCaller,
            IViewActionInvoker actionInvoker)
        {
            // Swapped in before the early return, so even an item that gets hidden cancels the
            // former item's icon load and click binding.
            var subDisposable = new CompositeDisposable();
            _disposable.Disposable = subDisposable;

            // With neither an icon nor a title there is nothing to show, so the whole view is
            // collapsed.
            if (item.IconUrl == null && item.LinkTitle == null)
            {
                Visibility = ViewStates.Gone;
                return;
            }

            var mainPart = this.FindById<View>(Resource.Id.mainPart);
            var icon = this.FindById<ImageView>(Resource.Id.icon);
            var linkTitle = this.FindById<TextView>(Resource.Id.linkTitle);

            Visibility = ViewStates.Visible;

            if (item.IconUrl == null)
            {
                icon.Visibility = ViewStates.Gone;

                // With no icon, the title gets an 8 dp left margin, converted to pixels.
                if (linkTitle.LayoutParameters is ViewGroup.MarginLayoutParams lp)
                    lp.LeftMargin = (int)ViewHelper.DipToPixels(8f);
            }
            else
            {
                icon.Visibility = ViewStates.Visible;

                // Disposal cancels this token. The loader checks the token between steps; the
                // download call itself does not receive it.
                var iconCancellationTokenSource = new CancellationTokenSource();
                subDisposable.Add(Disposable.Create(() => iconCancellationTokenSource.Cancel()));

                // Runs without being awaited; the loader catches and logs its own errors.
                LoadIconImageAsync(item.IconUrl, icon, iconCancellationTokenSource.Token).Forget();
            }

            if (item.LinkTitle == null)
            {
                linkTitle.Visibility = ViewStates.Gone;
            }
            else
            {
                linkTitle.Visibility = ViewStates.Visible;
                linkTitle.Text = item.LinkTitle;
            }

            // Only a GradientDrawable background is recoloured; a background of any other kind
            // keeps its colour.
            if (mainPart.Background is GradientDrawable background)
                background.SetColor(item.BackgroundColor.ToAndroidColor());

            linkTitle.SetTextColor(item.ForegroundColor.ToColorStateList());

            mainPart
                .ClickAsViewAction(
                    actionInvoker,
                    () =>
                    {
                        // The tracking event is sent on each tap, before the URL is opened.
                        PlatformGarvivikApplication.Current.AnalyticsTracker.TrackEvent(trackEvent);
                        return UrlHelper.OpenUrlUsingCustomTabsAsync(item.LinkUrl, viewCaller);
                    })
                .AddTo(subDisposable);
        }

        /// <summary>
        /// Downloads the bytes without returning to the UI thread (ConfigureAwait(false)), decodes
        /// them, then switches to the main thread to set the bitmap. Cancellation is checked after
        /// each step, so a replaced item never gets a stale icon. Any failure is logged as a
        /// warning and leaves the icon unchanged.
        /// </summary>
        private async Task LoadIconImageAsync(string iconUrl, ImageView icon, CancellationToken cancellationToken)
        {
            try
            {
                var client = new GarvivikHttpClient();
                var image = await client.GetByteArrayAsync(iconUrl).ConfigureAwait(false);

                if (cancellationToken.IsCancellationRequested)
                    return;

                var bitmap = Android.Graphics.BitmapFactory.DecodeByteArray(image, 0, image.Length);

                if (cancellationToken.IsCancellationRequested)
                    return;

                // SetImageBitmap touches the view, so it has to run after this switch to the main
                // thread.
                await UIDispatcher.OnMainThread();

                if (cancellationToken.IsCancellationRequested)
                    return;

                icon.SetImageBitmap(bitmap);
            }
            catch (Exception ex)
            {
                Logger.Warn(Logger.StringifyException("ショップ外部リンクのアイコン取得に失敗しました。", ex));
            }
        }
    }
}
