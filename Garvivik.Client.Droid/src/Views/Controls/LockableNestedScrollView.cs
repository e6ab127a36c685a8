/*
 * Nested scroll view whose scrolling can be switched off. While ScrollingEnabled is false, touch
 * handling returns false, so no drag scrolling happens. The scroll listener also snaps any other
 * scroll back to the last position recorded while scrolling was enabled.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.Core.Widget;
using JetBrains.Annotations;
using Java.Lang;
using System;

namespace Garvivik.Client.Droid.Views.Controls
{
    [UsedImplicitly]
    [Register("jp/co/garvivik/views/controls/LockableNestedScrollView")]
    public sealed class LockableNestedScrollView : NestedScrollView
    {
        public bool ScrollingEnabled { get; set; } = true;

        public LockableNestedScrollView(Context context) : base(context)
        {
            // The lambda reads the property at every scroll event, so later changes take effect
            // without replacing the listener.
            SetOnScrollChangeListener(new ScrollChangeListener(this, () => ScrollingEnabled));
        }
		
        public LockableNestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            SetOnScrollChangeListener(new ScrollChangeListener(this, () => ScrollingEnabled));
        }

        public LockableNestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            SetOnScrollChangeListener(new ScrollChangeListener(this, () => ScrollingEnabled));
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return ScrollingEnabled && base.OnTouchEvent(e);
        }

        public override bool OnInterceptTouchEvent(MotionEvent e)
        {
            return ScrollingEnabled && base.OnInterceptTouchEvent(e);
        }

        private class ScrollChangeListener : Java.Lang.Object, IOnScrollChangeListener
        {
            private readonly NestedScrollView _scrollView;
            private readonly Func<bool> _scrollingEnabled;
            /// <summary>
            /// Starts at 0. If scrolling is disabled before any scroll event arrives, the view is
            /// held at the top.
            /// </summary>
            private int _currentScrollY;

            public ScrollChangeListener(NestedScrollView scrollView,
                                        Func<bool> scrollingEnabled)
            {
                _scrollView = scrollView;
                _scrollingEnabled = scrollingEnabled;
            }
            public void OnScrollChange(NestedScrollView v, 
                int scrollX, int scrollY, 
                int oldScrollX, int oldScrollY)
            {
                if(_scrollingEnabled())
                {
                    _currentScrollY = scrollY;
                }
                else
                {
                    // Restores the recorded position. Example: recorded at 120 and then moved to
                    // 180, it is set back to 120. The callback that this triggers sees 120 and
                    // stops.
                    if(scrollY != _currentScrollY)
                    {
                        _scrollView.ScrollY = _currentScrollY;
                    }
                }
            }
        }
    }

}
