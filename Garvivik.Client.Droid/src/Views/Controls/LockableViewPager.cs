using System.Diagnostics;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.ViewPager.Widget;
using JetBrains.Annotations;
using Java.Interop;

namespace Garvivik.Client.Droid.Views.Controls;

/// <summary>
/// スワイプによるページングを制御可能なViewPager
/// </summary>
/// <remarks>
/// GoogleのLinearLayoutなどではスクロールによるpage changeを有効にしているため、
/// ScrollView上ではGestureがそちらに取られやすくなっている。その挙動を抑えることで、スクロールを優先する。
/// </remarks>
[Register("jp/co/garvivik/views/controls/LockableViewPager")]
[UsedImplicitly]
public sealed partial class LockableViewPager : ViewPager
{
    public enum ViewPagerLockType
    {
        /// <summary>
        /// While paging is disabled the pager takes no touch, so a swipe never changes the page
        /// and the gesture stays with the parent (a ScrollView scrolls).
        /// </summary>
        PreventTouch,
    }

    /// <summary>
    /// False locks paging by swipe, in the way LockType names; the page can still be set from
    /// code.
    /// </summary>
    public bool PagingEnabled { get; set; } = true;

    public ViewPagerLockType LockType { get; set; } = ViewPagerLockType.PreventTouch;

    public LockableViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
    {
    }

    private bool IsTouchLocked => !PagingEnabled && LockType == ViewPagerLockType.PreventTouch;

    public override bool OnInterceptTouchEvent(MotionEvent ev) => !IsTouchLocked && base.OnInterceptTouchEvent(ev);

    public override bool OnTouchEvent(MotionEvent e) => !IsTouchLocked && base.OnTouchEvent(e);

    private partial class PageChangeListener
        : Java.Lang.Object
        , IOnPageChangeListener
    {
        /// <summary>
        /// The scroll state is only written to the debug output here; it drives no behaviour.
        /// </summary>
        public void OnPageScrollStateChanged(int state) => Debug.WriteLine($"state = {state}");

        /// <summary>
        /// Intermediate scroll offsets are ignored on purpose.
        /// </summary>
        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
        {
        }

        public void OnPageSelected(int position) => Debug.WriteLine($"selected = {position}");
    }
}
