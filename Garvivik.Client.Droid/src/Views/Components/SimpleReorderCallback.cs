/*
 * Lets the user drag RecyclerView items in any direction to reorder them. Swiping is off and
 * long-press dragging is disabled, so a drag starts only when ItemTouchHelper.StartDrag is called.
 * The dragged item stays half transparent until it is released, and each move is handed to the
 * adapter.
 */
using Android.Runtime;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Components
{
    public class SimpleReorderCallback : ItemTouchHelper.SimpleCallback
    {
        public override bool IsItemViewSwipeEnabled => false;
        public override bool IsLongPressDragEnabled => false;

        public SimpleReorderCallback()
            : base(ItemTouchHelper.Up | ItemTouchHelper.Down | ItemTouchHelper.Left | ItemTouchHelper.Right, 0)
        {
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);

            if (actionState != ItemTouchHelper.ActionStateDrag)
            {
                return;
            }

            viewHolder.ItemView.Alpha = 0.5f;
        }

        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);

            viewHolder.ItemView.Alpha = 1f;
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder from, RecyclerView.ViewHolder to)
        {
            var adapter = recyclerView.GetAdapter();

            // An adapter that cannot reorder refuses every move. Otherwise the adapter's return
            // value tells ItemTouchHelper whether the swap happened.
            if (adapter is not ISimpleReorderableAdapter reorderableAdapter)
            {
                return false;
            }

            return reorderableAdapter.Reorder(from, to);
        }

        /// <summary>
        /// Never called, because no swipe directions are passed to the base constructor.
        /// </summary>
        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, [GeneratedEnum] int direction)
        {
            // NOP
        }
    }
}
