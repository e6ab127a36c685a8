/*
 * Hosts an ad area whose height is derived from its measured width at a fixed 320:50 ratio, and
 * whose visibility follows the application's ad-hidden setting. While attached to a window it
 * holds two subscriptions, one to the user context's ad-hidden stream and one to its own
 * LayoutChange event. Each goes into a SerialDisposable, so that replacing or clearing it disposes
 * the previous subscription. Visibility changes and layout changes are re-published through two
 * subjects for outside observers.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Java.Lang;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/AdvertisementFrameLayout")]
    public class AdvertisementFrameLayout : FrameLayout, ICleanable
    {
        /// <summary>
        /// Holds the current ad-hidden subscription; assigning null disposes it and stops
        /// visibility updates.
        /// </summary>
        private readonly SerialDisposable _visibilityListener = new SerialDisposable();
        private readonly SerialDisposable _layoutChangeListener = new SerialDisposable();
        /// <summary>
        /// Emits only when Visibility really changes, because the setter below filters out repeated
        /// values.
        /// </summary>
        private readonly Subject<ViewStates> _visibilityChanged = new Subject<ViewStates>();
        private readonly Subject<LayoutChangeEventArgs> _layoutChangeObservable = new Subject<LayoutChangeEventArgs>();

        /// <summary>
        /// Width-to-height ratio used by OnMeasure.
        /// </summary>
        private static readonly Size _adSizeForClient = new Size(320, 50);

        private bool _enableAdvertisement = true;

        [UsedImplicitly]
        protected AdvertisementFrameLayout(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        [UsedImplicitly]
        public AdvertisementFrameLayout([NotNull] Context context) : base(context)
        {
        }

        [UsedImplicitly]
        public AdvertisementFrameLayout([NotNull] Context context, [CanBeNull] IAttributeSet attrs) : base(context,
            attrs)
        {
        }

        [UsedImplicitly]
        public AdvertisementFrameLayout([NotNull] Context context, [CanBeNull] IAttributeSet attrs, int defStyleAttr)
            : base(context, attrs, defStyleAttr)
        {
        }

        [UsedImplicitly]
        public AdvertisementFrameLayout(
            [NotNull] Context context,
            [CanBeNull] IAttributeSet attrs,
            int defStyleAttr,
            int defStyleRes)
            : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        public IObservable<ViewStates> VisibilityChanged => _visibilityChanged;
        public IObservable<LayoutChangeEventArgs> LayoutChangeObservable => _layoutChangeObservable;

        public bool EnableAdvertisement
        {
            get => _enableAdvertisement;
            set
            {
                // Repeating the same value does nothing, so the subscription is not rebuilt.
                if (_enableAdvertisement == value) return;

                _enableAdvertisement = value;
                if (value)
                {
                    ListenVisibility();
                }
                else
                {
                    // Drops the subscription first, so a later ad-hidden value cannot make the
                    // view visible again after it has been forced to Gone.
                    _visibilityListener.Disposable = null;
                    Visibility = ViewStates.Gone;
                }
            }
        }

        protected override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();

            if (EnableAdvertisement)
            {
                ListenVisibility();
            }

            // The event handler is added on attach and removed on detach through the
            // SerialDisposable, so re-attaching replaces the handler rather than adding a second
            // one.
            _layoutChangeListener.Disposable = Observable.FromEventPattern<LayoutChangeEventArgs>(
                    h => LayoutChange += h,
                    h => LayoutChange -= h
                )
                .SubscribeWeakWithLogging(x => _layoutChangeObservable.OnNext(x.EventArgs));
        }

        protected override void OnDetachedFromWindow()
        {
            base.OnDetachedFromWindow();
            // Assigning null disposes both subscriptions while the view is off screen;
            // OnAttachedToWindow builds them again.
            _visibilityListener.Disposable = null;
            _layoutChangeListener.Disposable = null;
        }

        private void ListenVisibility()
        {
            _visibilityListener.Disposable = GarvivikApplication.Current
                .UserContext
                .IsAdHidden
                .Select(x => !x)
                .SubscribeWeakWithLogging(x => Visibility = x.ToViewState());
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var width = MeasureSpec.GetSize(widthMeasureSpec);
            // Multiplies before dividing so the integer result loses less precision; a width of
            // 1080 gives 1080 * 50 / 320 = 168.
            var height = width * _adSizeForClient.Height / _adSizeForClient.Width;
            base.OnMeasure(
                MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly),
                MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                // Skips both the base setter and the notification when the state is unchanged.
                if (base.Visibility == value) return;
                base.Visibility = value;
                _visibilityChanged.OnNext(value);
            }
        }

        public void Cleanup()
        {
            // Disposes the SerialDisposables themselves, not just their contents, so any
            // subscription assigned afterwards is disposed immediately.
            _visibilityListener.Dispose();
            _layoutChangeListener.Dispose();
        }
    }
}
