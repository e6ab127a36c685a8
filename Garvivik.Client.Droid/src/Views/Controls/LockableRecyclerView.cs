/*
 * Recycler view that returns false from touch and intercept handling while ScrollingEnabled is
 * false. Because of the short-circuit, the base handlers do not run at all, which blocks user drag
 * scrolling. Scrolling through code is not blocked by this class.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Android.Runtime.Register("jp/co/garvivik/views/controls/LockableRecyclerView")]
    public class LockableRecyclerView : RecyclerView
    {
        public bool ScrollingEnabled { get; set; } = true;

        public LockableRecyclerView(Context context) : base(context)
        {
        }

        public LockableRecyclerView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public LockableRecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
        }

        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            return ScrollingEnabled && base.OnInterceptTouchEvent(ev);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            return ScrollingEnabled && base.OnTouchEvent(e);
        }
    }
}
