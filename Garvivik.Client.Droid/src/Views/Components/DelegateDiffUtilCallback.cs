/*
 * A DiffUtil callback whose identity and content checks are supplied as delegates. Each check
 * looks up the two items by position in the stored old and new lists and passes them to the
 * delegate, old item first and new item second. The list sizes come straight from the two lists'
 * counts, so the lists must not change while DiffUtil is running.
 */
using AndroidX.RecyclerView.Widget;
using System;
using System.Collections.Generic;

namespace Garvivik.Client.Droid.Views.Components
{
    public sealed class DelegateDiffUtilCallback<T> : DiffUtil.Callback
    {
        private readonly IReadOnlyList<T> _oldItems;
        private readonly IReadOnlyList<T> _newItems;

        private readonly Func<T, T, bool> _areItemsTheSame;
        private readonly Func<T, T, bool> _areContentsTheSame;

        public override int OldListSize => _oldItems.Count;
        public override int NewListSize => _newItems.Count;

        public DelegateDiffUtilCallback(
            in IReadOnlyList<T> oldItems,
            in IReadOnlyList<T> newItems,
            Func<T, T, bool> areItemsTheSame,
            Func<T, T, bool> areContentsTheSame)
        {
            _oldItems = oldItems;
            _newItems = newItems;

            _areItemsTheSame = areItemsTheSame;
            _areContentsTheSame = areContentsTheSame;
        }

        public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
            => _areItemsTheSame(_oldItems[oldItemPosition], _newItems[newItemPosition]);

        public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
            => _areContentsTheSame(_oldItems[oldItemPosition], _newItems[newItemPosition]);
    }
}
