/*
 * A LinearLayout-based view with a fixed header that pins the divider height, and a cleanable
 * adapter that serves cached items per date. The adapter uses each row's position as its stable ID
 * and finds the first cached item of a given type for a view holder's date.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Android;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using Java.Interop;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using static AndroidX.RecyclerView.Widget.RecyclerView;

namespace Garvivik.Client.Droid.Views.Controls;

[Register("jp/co/garvivik/views/controls/CalendarScheduleFocusDrawer")]
public partial class CalendarScheduleFocusDrawer : LinearLayout, ICleanable
{
    private class FixedHeader
    {
        /// <summary>
        /// 外部からdividerを有効にして参照されると、負の値が返ってくがる問題の対策
        /// </summary>
        public int DividerHeight => 1;
    }

    private partial class Adapter : CleanableRecyclerViewAdapter
    {
        /// <summary>
        /// Position doubles as ID, so IDs stay tied to an item only while rows keep their order.
        /// </summary>
        public override long GetItemId(int position) => position;

        [return: MaybeNull] // ReSharper disable once CodeAnnotationAnalyzer
        private T FirstItemFromHolderOrNull<T>(ViewHolder viewHolder)
            where T : IScheduleFocusDrawerItem
        {
            // Maps the holder's current adapter position to the date that keys the cache.
            var date = GetUserDate(viewHolder.BindingAdapterPosition);
            var items = _cache.GetItemOrNull(date)?.OfType<T>();
            // Gives default when the date has no cache entry or none of its items is a T.
            return items == null ? default : items.FirstOrDefault();
        }
    }
}
