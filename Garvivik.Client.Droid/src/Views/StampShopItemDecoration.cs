/*
 * RecyclerView item decoration for the stamp shop; it asks an optional adapter whether the item at
 * a given position is new.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views
{
    public class StampShopItemDecoration : RecyclerView.ItemDecoration
    {
        private IItemDecorationAdapter? _itemDecorationAdapter;

        public interface IItemDecorationAdapter
        {
            bool IsNewItem(int position);
        }
    }
}
