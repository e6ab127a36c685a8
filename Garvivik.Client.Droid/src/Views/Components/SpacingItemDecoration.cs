/*
 * Adds a fixed gap between consecutive RecyclerView items by offsetting every item except the
 * first on its leading side: left for horizontal lists and top for vertical ones.
 */
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components
{
    public class SpacingItemDecoration : RecyclerView.ItemDecoration
    {
        private readonly Orientation _orientation;
        private readonly int _spacing;

        public SpacingItemDecoration(Orientation orientation, int spacing)
        {
            _orientation = orientation;
            _spacing = spacing;
        }

        public override void GetItemOffsets(Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
        {
            // With vertical spacing 16, item 0 gets no offset and every later item gets 16 above
            // it, so there is no gap before the first item.
            if (parent.GetChildAdapterPosition(view) == 0)
            {
                return; // 最初は無視
            }

            switch (_orientation)
            {
                case Orientation.Horizontal:
                    outRect.Set(_spacing, 0, 0, 0);
                    break;
                case Orientation.Vertical:
                    outRect.Set(0, _spacing, 0, 0);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
