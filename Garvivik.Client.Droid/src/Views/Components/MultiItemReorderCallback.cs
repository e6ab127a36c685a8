/*
 * Drives drag reordering of a multi-item selection in a RecyclerView through ItemTouchHelper, with
 * swipe and long-press dragging turned off. When a drag starts, the selection comes from the
 * adapter. Each OnMove asks the adapter to reorder that selection toward the hovered holder and
 * remembers the target and direction of the last success. ClearView then commits that move, or
 * cancels if no move succeeded. While two or more items move, OnChildDraw shifts the other moving
 * items with the grabbed one. Every step is a no-op unless the adapter implements
 * IMultiItemReorderableAdapter<TItem>.
 */
using Android.Graphics;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.ViewModels;

namespace Garvivik.Client.Droid.Views.Components
{
    public class MultiItemReorderCallback<TItem> : ItemTouchHelper.SimpleCallback where TItem : class
    {
        private readonly RecyclerView _recyclerView;

        private MultiItemReorderingSelection<TItem>? _selection;
        /// <summary>
        /// Set only by a successful OnMove; together with _direction it is what ClearView commits.
        /// </summary>
        private TItem? _targetItem;
        private ReorderingDirection _direction;

        public override bool IsItemViewSwipeEnabled => false;
        /// <summary>
        /// With long-press off, a drag starts only when code calls StartDrag on the
        /// ItemTouchHelper.
        /// </summary>
        public override bool IsLongPressDragEnabled => false;

        /// <summary>
        /// Drag is allowed in all four directions; the swipe flags are 0.
        /// </summary>
        public MultiItemReorderCallback(RecyclerView recyclerView)
            : base(
                ItemTouchHelper.Up | ItemTouchHelper.Down | ItemTouchHelper.Left | ItemTouchHelper.Right,
                0)
        {
            _recyclerView = recyclerView;
        }

        public override void OnSelectedChanged(RecyclerView.ViewHolder? viewHolder, int actionState)
        {
            base.OnSelectedChanged(viewHolder, actionState);

            // Only the start of a drag captures a selection; the idle callback at drag end leaves
            // it for ClearView.
            if (actionState != ItemTouchHelper.ActionStateDrag) return;
            if (_recyclerView.GetAdapter() is not IMultiItemReorderableAdapter<TItem> adapter) return;

            _selection = adapter.GetReorderingSelection(viewHolder);
        }

        public override void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            base.ClearView(recyclerView, viewHolder);

            // ここでレイアウトに変更を入れてはいけない。その場合、移動の最中にAdapterの状態に変化が起き、
            // 表示と実体が食い違ってしまう。

            var selection = _selection;
            // Both fields are copied and cleared before calling the adapter, so the next drag
            // never sees this drag's target.
            var targetItem = _targetItem;
            _selection = null;
            _targetItem = null;

            // Either no selection was captured or no OnMove succeeded, so nothing is committed.
            if (selection is null || targetItem is null)
            {
                if (_recyclerView.GetAdapter() is IMultiItemReorderableAdapter<TItem> adapterOnCancel)
                {
                    // 手続き上はメソッドであるが、ClearView()を通った時点で再び確定させる必要はない。(UI表示的には確定させたいのだが…)
                    // 描画はRecyclerView.OnItemTouch()で自動実行されている。
                    adapterOnCancel.CancelReorder(selection);
                }

                return;
            }

            // A drag with at least one successful move is committed without awaiting the task.
            if (_recyclerView.GetAdapter() is IMultiItemReorderableAdapter<TItem> adapterOnCommit)
            {
                // Cancel時と同様
                adapterOnCommit.CommitReorderAsync(selection, targetItem, _direction).Forget();
            }
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder from, RecyclerView.ViewHolder to)
        {
            // Without a captured selection the move is rejected, and ItemTouchHelper keeps the
            // holder in place.
            if (_selection is null) return false;

            var adapter = recyclerView.GetAdapter();
            if (adapter is IMultiItemReorderableAdapter<TItem> reorderable)
            {
                var result = reorderable.Reorder(_selection, to);
                if (result.IsSucceeded)
                {
                    _targetItem = result.Target;
                    _direction = result.Direction;
                }

                // Returning true tells ItemTouchHelper the move happened; a failed Reorder leaves
                // the earlier target in place.
                return result.IsSucceeded;
            }

            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction)
        {
        }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder? viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            // The grabbed holder keeps the default drag drawing.
            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);

            if (_selection is null) return;

            if (_selection.MovingItems.Count < 2)
                return; // 複数選択状態ではない。AndroidXのデフォルト動作のままにする。

            if (recyclerView.GetAdapter() is not IMultiItemReorderableAdapter<TItem> adapter)
                return;

            // Each other moving holder gets the same dX and dY, so the whole selection follows the
            // finger.
            var holders = adapter.GetViewHolders(_selection.MovingItems);

            foreach (var child in holders)
            {
                if (child == viewHolder)
                    continue; // つかまれているアイテムはデフォルトの動作を期待。

                base.OnChildDraw(c, recyclerView, child, dX, dY, actionState, isCurrentlyActive);
            }
        }
    }
}
