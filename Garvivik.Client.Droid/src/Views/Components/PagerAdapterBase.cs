/*
 * A base PagerAdapter that caches the page count and reports changes of the primary page once per
 * change. Count is read from ItemCount on first use and refreshed only by NotifyDataSetChanged, so
 * the pager sees a new ItemCount only after a notify. SetPrimaryItemCore runs only when the
 * primary object differs by reference, and it receives the previous object, which is null the
 * first time.
 */
using AndroidX.ViewPager.Widget;
using Android.Views;
using System;
using Android.Util;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared.Collections.Generic;
using JetBrains.Annotations;

namespace Garvivik.Client.Droid.Views.Components
{
    /// <summary>
    /// RecyclerPagerAdapterではないPagerAdapterの基本実装を行うベースクラスです。
    /// これを使用しなくても構いませんが、今後すべてのPagerAdapter実装には互換性維持のためこのクラスを利用してください。
    /// </summary>
    public abstract class PagerAdapterBase : PagerAdapter
    {
        private Java.Lang.Object? _currentPrimaryItem;
        private int? _count;

        public abstract int ItemCount { get; }

        /// <summary>
        /// Marked as an error so C# callers use ItemCount, while the pager still reads it through
        /// the Java binding.
        /// </summary>
        [Obsolete("ItemCountを使用してください。", true)]
        public sealed override int Count => _count ?? (_count = ItemCount).Value;

        protected abstract void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object? oldItem, Java.Lang.Object newItem);

        public override void NotifyDataSetChanged()
        {
            _count = ItemCount;
            base.NotifyDataSetChanged();
        }

        public sealed override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (!ReferenceEquals(_currentPrimaryItem, @object))
            {
                SetPrimaryItemCore(container, position, _currentPrimaryItem, @object);
            }
            // Stored even when unchanged, so the next comparison is against the latest object.
            _currentPrimaryItem = @object;
            base.SetPrimaryItem(container, position, @object);
        }
    }
}
