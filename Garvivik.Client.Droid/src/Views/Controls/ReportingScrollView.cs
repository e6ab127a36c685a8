/*
 * Scroll view that publishes scroll changes as an observable stream and keeps a reactive viewport
 * rectangle in content coordinates. Layout passes and scroll events both refresh that rectangle.
 * Every constructor creates the listener before calling Initialize. Initialize registers the
 * listener, seeds the viewport and subscribes to the listener's stream to recompute it.
 */
using System;
using JetBrains.Annotations;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Reactive;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/ReportingScrollView")]
    [UsedImplicitly]
    public class ReportingScrollView : ScrollView
    {
        /// <summary>
        /// Left and top are the scroll offsets, and right and bottom add the view's size. Example:
        /// scroll (0, 300) in a 1080x1920 view gives (0, 300, 1080, 2220).
        /// </summary>
        public IReadOnlyReactiveProperty<Android.Graphics.Rect> ViewPort => _viewPort;
        public IObservable<ScrolledArgs> OnScrolled => _listener.OnScrolled;

        public ReportingScrollView(Context context) : base(context)
        {
            _listener = new ScrollListener();
            Initialize();
        }

        public ReportingScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            _listener = new ScrollListener();
            Initialize();
        }

        public ReportingScrollView(Context context, IAttributeSet attrs, int defStyleAttr) :
            base(context, attrs, defStyleAttr)
        {
            _listener = new ScrollListener();
            Initialize();
        }

        public ReportingScrollView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) :
            base(context, attrs, defStyleAttr, defStyleRes)
        {
            _listener = new ScrollListener();
            Initialize();
        }

        public readonly struct ScrolledArgs
        {
            public int ScrollX { get; }
            public int ScrollY { get; }
            public int OldScrollX { get; }
            public int OldScrollY { get; }
            public ScrolledArgs(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }
        }

        /// <summary>
        /// Builds FrameLayout parameters from a width and a height; ScrollView derives from
        /// FrameLayout and uses that parameter type for its children.
        /// </summary>
        public FrameLayout.LayoutParams GenerateLayoutParams(int width, int height)
        {
            return new FrameLayout.LayoutParams(width, height);
        }

        private readonly ScrollListener _listener;

        private readonly ReactiveProperty<Android.Graphics.Rect> _viewPort = new ReactiveProperty<Rect>();

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            base.OnLayout(changed, left, top, right, bottom);
            // Recomputed after each layout because Width and Height can change even when the
            // scroll position does not.
            _viewPort.Value = new Android.Graphics.Rect(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);
        }

        private void Initialize()
        {
            SetOnScrollChangeListener(_listener);

            // Seeded at construction time, before any layout pass has run; OnLayout fills in the
            // real size later.
            _viewPort.Value = new Android.Graphics.Rect(ScrollX, ScrollY, ScrollX + Width, ScrollY + Height);
            OnScrolled.Subscribe(x =>
            {
                // Combines the new offsets from the event with the view's current size.
                _viewPort.Value = new Android.Graphics.Rect(x.ScrollX, x.ScrollY, x.ScrollX + Width, x.ScrollY + Height);
            });
        }

        /// <summary>
        /// Bridges the Java scroll-change callback to an Rx subject. It derives from
        /// Java.Lang.Object so it can be handed to the Android listener setter.
        /// </summary>
        private class ScrollListener : Java.Lang.Object, IOnScrollChangeListener
        {
            public IObservable<ScrolledArgs> OnScrolled => _onScrolled;
            private readonly System.Reactive.Subjects.Subject<ScrolledArgs> _onScrolled = new System.Reactive.Subjects.Subject<ScrolledArgs>();

            public void OnScrollChange(View v, int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                _onScrolled.OnNext(new ScrolledArgs(scrollX, scrollY, oldScrollX, oldScrollY));
            }
        }
    }
}
