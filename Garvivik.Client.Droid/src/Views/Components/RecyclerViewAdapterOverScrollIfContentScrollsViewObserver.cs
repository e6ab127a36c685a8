/*
 * Turns off the RecyclerView's overscroll effect while every item fits on screen, and turns it
 * back on once the content can scroll. The check runs at construction and after each reset,
 * insertion or removal. Only LinearLayoutManager and its subclasses are handled.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components
{
    public class RecyclerViewAdapterOverScrollIfContentScrollsViewObserver : RecyclerView.AdapterDataObserver
    {
        private readonly RecyclerView _recyclerView;

        public RecyclerViewAdapterOverScrollIfContentScrollsViewObserver(RecyclerView recyclerView)
        {
            _recyclerView = recyclerView;

            UpdateOverScrollMode();
        }

        public override void OnChanged()
        {
            UpdateOverScrollMode();
        }

        public override void OnItemRangeInserted(int positionStart, int itemCount)
        {
            UpdateOverScrollMode();
        }

        public override void OnItemRangeRemoved(int positionStart, int itemCount)
        {
            UpdateOverScrollMode();
        }

        private void UpdateOverScrollMode()
        {
            var layoutManager = _recyclerView.GetLayoutManager();

            if (layoutManager is not LinearLayoutManager linearLayoutManager)
            {
                return; // 他のLayoutManagerだとコンテンツが何件表示されているか取れないのでreturnする。
            }

            // Posted so the check runs after the pending layout, when the visible positions
            // reflect the new data. Five items all fully shown give first 0 and last 4, so
            // overscroll is off; an empty list gives -1, so it stays on.
            _recyclerView.Post(() =>
            {
                // 全部のコンテンツが表示されているならオーバースクロールしない
                var overScroll = linearLayoutManager.FindFirstCompletelyVisibleItemPosition() == 0 && linearLayoutManager.FindLastCompletelyVisibleItemPosition() == (_recyclerView.GetAdapter().ItemCount - 1);

                _recyclerView.OverScrollMode = overScroll ? OverScrollMode.Never : OverScrollMode.Always;
            });
        }
    }
}
