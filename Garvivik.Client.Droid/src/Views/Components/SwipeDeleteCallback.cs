/*
 * Provides swipe-left-to-delete for a RecyclerView. A completed swipe asks the adapter, which must
 * implement ISwipeDeletableAdapter, to remove that one item. While the row slides, a red band with
 * a white delete icon is painted in the space it uncovers. An optional predicate can exclude rows
 * from swiping, and dragging is disabled.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using AndroidX.Core.Content;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Helpers;

namespace Garvivik.Client.Droid.Views.Components
{
    public class SwipeDeleteCallback : ItemTouchHelper.SimpleCallback
    {
        private readonly Func<RecyclerView.ViewHolder, bool>? _canSwipe;
        private readonly Drawable _swipeIcon;
        /// <summary>
        /// Gap between the icon and the row's right edge: 16 dp converted to pixels.
        /// </summary>
        private readonly float _swipeIconMargin = ViewHelper.DipToPixels(16f);
        private readonly Paint _swipeBackgroundPaint = new Paint
        {
            Color = Color.Rgb(255, 68, 51),
        };

        public RecyclerView RecyclerView { get; }

        public override bool IsItemViewSwipeEnabled => true;
        public override bool IsLongPressDragEnabled => false;

        public SwipeDeleteCallback(RecyclerView recyclerView, Func<RecyclerView.ViewHolder, bool>? canSwipe = null)
            : base(0, ItemTouchHelper.Left)
        {
            _canSwipe = canSwipe;
            _swipeIcon = ContextCompat.GetDrawable(recyclerView.Context, Resource.Drawable.ic_delete);
            _swipeIcon.SetTint((int)Color.White);
            _swipeIcon.SetTintMode(PorterDuff.Mode.SrcAtop);
            // Setting the bounds to the intrinsic size gives the icon the width and centre that
            // OnChildDraw uses to position it.
            _swipeIcon.SetBounds(0, 0, _swipeIcon.IntrinsicWidth, _swipeIcon.IntrinsicHeight);

            RecyclerView = recyclerView;
        }

        public override int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder)
        {
            // A row is blocked only when a predicate exists and returns false; with no predicate,
            // every row can be swiped.
            if (_canSwipe?.Invoke(viewHolder) == false)
            {
                return 0;
            }

            return base.GetSwipeDirs(recyclerView, viewHolder);
        }

        public override bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target)
        {
            return false;
        }

        public override void OnSwiped(RecyclerView.ViewHolder viewHolder, [GeneratedEnum] int direction)
        {
            var itemPosition = viewHolder.AdapterPosition;
            // Uses the adapter of the RecyclerView given to the constructor, and the cast fails
            // for an adapter without ISwipeDeletableAdapter. The removal task is not awaited.
            var adapter = (ISwipeDeletableAdapter)RecyclerView.GetAdapter();

            adapter.RemoveRangeAsync(itemPosition, 1).Forget();
        }

        public override void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive)
        {
            var itemView = viewHolder.ItemView;
            // dX is negative while swiping left, so the rectangle spans the uncovered strip: with
            // Right 1080 and dX -200, it runs from 880 to 1080.
            var backgroundRect = new RectF(itemView.Right + dX, itemView.Top, itemView.Right, itemView.Bottom);

            // Because && binds tighter than ||, default drawing is used for any non-swipe action,
            // and also when the offset is zero or rightward and the row is no longer held.
            if (dX >= 0 && !isCurrentlyActive || actionState != ItemTouchHelper.ActionStateSwipe)
            {
                base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, false);
                return;
            }

            c.Save();

            // Clipping keeps the icon hidden until the strip is wide enough to reveal it.
            c.ClipRect(backgroundRect);
            c.DrawRect(backgroundRect, _swipeBackgroundPaint);

            c.Translate(backgroundRect.Right - _swipeIcon.Bounds.Width() - _swipeIconMargin, backgroundRect.CenterY() - _swipeIcon.Bounds.CenterY());
            _swipeIcon.Draw(c);

            c.Restore();

            base.OnChildDraw(c, recyclerView, viewHolder, dX, dY, actionState, isCurrentlyActive);
        }

        public interface ISwipeDeletableAdapter
        {
            System.Threading.Tasks.Task RemoveRangeAsync(int position, int range);
        }
    }
}
