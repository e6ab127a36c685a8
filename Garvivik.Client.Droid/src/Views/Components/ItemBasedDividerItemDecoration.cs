/*
 * Picks each divider from the item at a position: the base callback ignores the parent, resolves
 * the item, then maps it to a DividerKind.
 */
using System;
using Android.Content;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components
{
    public class ItemBasedDividerItemDecoration<TItem> : PositionDividerItemDecoration
        where TItem : class
    {
        public ItemBasedDividerItemDecoration(
            Context context,
            Func<int, TItem> itemResolver,
            Func<TItem, DividerKind> dividerKindForItem
        )
            : base(context, (parent, position) => dividerKindForItem(itemResolver(position)))
        {
        }
    }
}
