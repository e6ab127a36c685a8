/*
 * Links the indicator view to a pager through a generic attacher and clamps scroll offsets before
 * passing them on. AttachToPager detaches any earlier pager, lets the attacher bind itself, and
 * stores a runnable that repeats the same attach with the item count reset to -1.
 */
using System.Diagnostics.CodeAnalysis;
using Android.Content;
using Android.Content.Res;
using Android.Database;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Java.Interop;
using Java.Lang;
using static Android.Views.View;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("ru/tinkoff/scrollingpagerindicator/ScrollingPagerIndicator")]
public partial class ScrollingPagerIndicator : View
{
    public void AttachToPager<T>(T pager, IPagerAttacher<T> attacher) where T : class
    {
        DetachFromPager();
        attacher.AttachToPager(this, pager);
        // Kept so the later DetachFromPager call has the current attacher to undo.
        _currentAttacher = attacher;
        _attachRunnable = () =>
        {
            // Resetting to -1 before attaching again makes the runnable redo the whole attach with
            // the same pager and attacher.
            _itemCount = -1;
            AttachToPager(pager, attacher);
        };
    }

    [SuppressMessage("ReSharper", "UseObjectOrCollectionInitializer")]
    public abstract partial class PagerAttacher<T> where T : class
    {
        protected static void UpdateIndicatorOnPagerScrolled(
            ScrollingPagerIndicator indicator,
            int position,
            float positionOffset)
        {
            // Clamps to the range 0 to 1: -0.2 becomes 0, 1.3 becomes 1, and 0.4 passes unchanged.
            var offset = positionOffset;
            if (positionOffset < 0)
            {
                offset = 0;
            }
            else if (positionOffset > 1)
            {
                offset = 1;
            }

            indicator.OnPageScrolled(position, offset);
        }

        /// <summary>
        /// Untyped entry point that casts to T, so a non-null pager of another type throws
        /// InvalidCastException.
        /// </summary>
        public void AttachToPager(ScrollingPagerIndicator indicator, object pager) =>
            AttachToPager(indicator, (T)pager);
    }
}
