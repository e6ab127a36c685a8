// Stands in for AndroidX RecyclerView (AndroidX.RecyclerView.Widget). Plain: the recycler view
// makes and binds one view holder per adapter item and keeps them as its children (no recycling);
// adapter notifications rebuild the affected holders (a changed data set at the next looper turn). DiffUtil computes real list differences.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public partial class RecyclerView : ViewGroup
    {
        public const int NoPosition = -1;
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int ScrollStateIdle = 0, ScrollStateDragging = 1, ScrollStateSettling = 2;
        public const long NoId = -1;

        Adapter adapter;
        LayoutManager layoutManager;
        readonly List<ViewHolder> holders = new();
        readonly List<ItemDecoration> decorations = new();
        readonly List<OnScrollListener> scrollListeners = new();
        readonly Observer observer;

        public RecyclerView(Context context) : base(context) { observer = new Observer(this); }
        public RecyclerView(Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { observer = new Observer(this); }
        public RecyclerView(Context context, Android.Util.IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { observer = new Observer(this); }
        protected RecyclerView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { observer = new Observer(this); }

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;
        public event EventHandler<ScrollEventArgs> ScrollEvent;

        public bool HasFixedSize { get; set; }
        public ItemAnimator Animator { get; private set; } = new DefaultItemAnimator();
        public void SetItemAnimator(ItemAnimator animator) => Animator = animator;
        public int ScrollState { get; private set; }

        public Adapter GetAdapter() => adapter;
        public void SetAdapter(Adapter value)
        {
            if (adapter != null) { adapter.UnregisterAdapterDataObserver(observer); adapter.OnDetachedFromRecyclerView(this); }
            adapter = value;
            if (adapter != null) { adapter.RegisterAdapterDataObserver(observer); adapter.OnAttachedToRecyclerView(this); }
            Rebuild();
        }

        public LayoutManager GetLayoutManager() => layoutManager;
        public void SetLayoutManager(LayoutManager value) { layoutManager = value; if (value != null) value.RecyclerView = this; RequestLayout(); }

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
        public void AddItemDecoration(ItemDecoration decor, int index) => decorations.Insert(index, decor);
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);

        internal IReadOnlyList<ViewHolder> Holders => holders;

        // The rows are made from the adapter as it is while they are made: notices the adapter
        // sends meanwhile (or while a rebuild waits) change nothing the rebuild won't make anew.
        bool rebuilding, rebuildPosted;
        bool Stale => rebuilding || rebuildPosted;

        void Rebuild()
        {
            rebuildPosted = false;
            rebuilding = true;
            try
            {
                foreach (var h in holders) { adapter?.OnViewRecycled(h); h.Owner = null; }
                holders.Clear();
                RemoveAllViews();
                for (int i = 0; adapter != null && i < adapter.ItemCount; i++) Insert(i);
            }
            finally { rebuilding = false; }
        }

        void Insert(int position)
        {
            var type = adapter.GetItemViewType(position);
            var h = adapter.OnCreateViewHolder(this, type);
            h.ItemViewType = type;
            h.Owner = this;
            holders.Insert(position, h);
            AddView(h.ItemView, position);
            Bind(h, position);
        }

        void Bind(ViewHolder h, int position)
        {
            h.ItemId = adapter.HasStableIds ? adapter.GetItemId(position) : NoId;
            adapter.OnBindViewHolder(h, position);
        }

        void Remove(int position)
        {
            var h = holders[position];
            holders.RemoveAt(position);
            RemoveView(h.ItemView);
            adapter.OnViewRecycled(h);
            h.Owner = null;
        }

        // As on Android, a changed data set is read again at the next layout, after what runs now.
        internal void OnChanged()
        {
            if (Stale) return;
            rebuildPosted = true;
            Post(() => { if (rebuildPosted) Rebuild(); });
        }
        internal void OnRangeChanged(int start, int count) { if (Stale) return; for (int i = start; i < start + count && i < holders.Count; i++) Bind(holders[i], i); }
        // As RecyclerView lays out the adapter's items as they are at layout time, the rows never
        // outnumber or fall short of the adapter's count: a notice that leaves them out of step
        // (the adapter changed before its notices came) rebuilds the rows from the adapter.
        internal void OnRangeInserted(int start, int count)
        {
            if (Stale) return;
            for (int i = 0; i < count && start + i <= holders.Count && start + i < adapter.ItemCount; i++) Insert(start + i);
            if (holders.Count != adapter.ItemCount) Rebuild();
        }
        internal void OnRangeRemoved(int start, int count)
        {
            if (Stale) return;
            for (int i = 0; i < count && start < holders.Count; i++) Remove(start);
            if (holders.Count != adapter.ItemCount) Rebuild();
        }
        internal void OnRangeMoved(int from, int to)
        {
            if (Stale) return;
            var h = holders[from];
            holders.RemoveAt(from); holders.Insert(to, h);
            RemoveView(h.ItemView); AddView(h.ItemView, to);
        }

        internal int PositionOf(ViewHolder h) => holders.IndexOf(h);

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= 0 && position < holders.Count ? holders[position] : null;
        public ViewHolder GetChildViewHolder(View child) => holders.Find(h => h.ItemView == child);
        public int GetChildAdapterPosition(View child) => GetChildViewHolder(child)?.AdapterPosition ?? NoPosition;
        public void GetDecoratedBoundsWithMargins(View view, Rect outBounds)
        {
            var r = new Rect();
            var h = GetChildViewHolder(view);
            foreach (var d in decorations) { var o = new Rect(); d.GetItemOffsets(o, view, this, new State { ItemCount = adapter?.ItemCount ?? 0 }); r.Set(r.Left + o.Left, r.Top + o.Top, r.Right + o.Right, r.Bottom + o.Bottom); }
            var m = view.LayoutParameters as MarginLayoutParams;
            outBounds.Set(view.Left - r.Left - (m?.LeftMargin ?? 0), view.Top - r.Top - (m?.TopMargin ?? 0), view.Right + r.Right + (m?.RightMargin ?? 0), view.Bottom + r.Bottom + (m?.BottomMargin ?? 0));
        }

        public View FindChildViewUnder(float x, float y)
        {
            for (int i = ChildCount - 1; i >= 0; i--)
            {
                var c = GetChildAt(i);
                if (x >= c.Left + c.TranslationX && x < c.Right + c.TranslationX && y >= c.Top + c.TranslationY && y < c.Bottom + c.TranslationY) return c;
            }
            return null;
        }

        public virtual void ScrollToPosition(int position) => layoutManager?.ScrollToPosition(position);
        public virtual void SmoothScrollToPosition(int position) => ScrollToPosition(position);
        public virtual void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);
        public int ComputeVerticalScrollRange() { int h = 0; foreach (var x in holders) h += x.ItemView.Height; return h; }

        // Measuring and laying out as LinearLayoutManager (GridLayoutManager: SpanCount rows to a line) does,
        // every row one after another along the orientation; no recycling, no decorations' offsets.
        bool IsVertical => layoutManager is not LinearLayoutManager l || l.Orientation == Vertical;
        int Spans => layoutManager is GridLayoutManager g ? Math.Max(1, g.SpanCount) : 1;

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = IsVertical;
            int mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec, crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int crossPad = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom, mainPad = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            bool crossKnown = MeasureSpec.GetMode(crossSpec) != MeasureSpecMode.Unspecified;
            int cell = crossKnown ? Math.Max(0, MeasureSpec.GetSize(crossSpec) - crossPad) / Spans : 0;
            int main = 0, cross = 0, line = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                var lp = c.LayoutParameters ?? GenerateDefaultLayoutParams();
                int mainDim = vertical ? lp.Height : lp.Width;
                int cs = crossKnown ? GetChildMeasureSpec(MeasureSpec.MakeMeasureSpec(cell, MeasureSpecMode.Exactly), 0, vertical ? lp.Width : lp.Height) : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                int ms = mainDim >= 0 ? MeasureSpec.MakeMeasureSpec(mainDim, MeasureSpecMode.Exactly)
                    : mainDim == LayoutParams.MatchParent && MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified ? MeasureSpec.MakeMeasureSpec(Math.Max(0, MeasureSpec.GetSize(mainSpec) - mainPad), MeasureSpec.GetMode(mainSpec))
                    : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
                c.Measure(vertical ? cs : ms, vertical ? ms : cs);
                line = Math.Max(line, vertical ? c.MeasuredHeight : c.MeasuredWidth);
                cross = Math.Max(cross, vertical ? c.MeasuredWidth : c.MeasuredHeight);
                if (i % Spans == Spans - 1 || i == ChildCount - 1) { main += line; line = 0; }
            }
            main = ResolveSize(main + mainPad, mainSpec);
            cross = ResolveSize(cross * Spans + crossPad, crossSpec);
            SetMeasuredDimension(vertical ? cross : main, vertical ? main : cross);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            bool vertical = IsVertical;
            int cell = ((vertical ? r - l - PaddingLeft - PaddingRight : b - t - PaddingTop - PaddingBottom)) / Spans;
            int pos = vertical ? PaddingTop : PaddingLeft, line = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                int across = (i % Spans) * cell + (vertical ? PaddingLeft : PaddingTop);
                int x = vertical ? across : pos, y = vertical ? pos : across;
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
                line = Math.Max(line, vertical ? c.MeasuredHeight : c.MeasuredWidth);
                if (i % Spans == Spans - 1 || i == ChildCount - 1) { pos += line; line = 0; }
            }
            (layoutManager as LinearLayoutManager)?.ScrollToPending();
        }

        public int ComputeVerticalScrollOffset() => ScrollY;

        protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
            base.OnScrollChanged(l, t, oldl, oldt);
            foreach (var s in scrollListeners.ToArray()) s.OnScrolled(this, l - oldl, t - oldt);
            ScrollEvent?.Invoke(this, new ScrollEventArgs(l - oldl, t - oldt));
        }

        /// <summary>Scroll state as the host runner reports it.</summary>
        public void DispatchScrollState(int state)
        {
            ScrollState = state;
            foreach (var s in scrollListeners.ToArray()) s.OnScrollStateChanged(this, state);
            ScrollStateChanged?.Invoke(this, new ScrollStateChangedEventArgs(state));
        }

        public class ScrollStateChangedEventArgs : EventArgs { public ScrollStateChangedEventArgs(int newState) { NewState = newState; } public int NewState { get; } }
        public class ScrollEventArgs : EventArgs { public ScrollEventArgs(int dx, int dy) { Dx = dx; Dy = dy; } public int Dx { get; } public int Dy { get; } }

        sealed class Observer : AdapterDataObserver
        {
            readonly RecyclerView owner;
            public Observer(RecyclerView owner) { this.owner = owner; }
            public override void OnChanged() => owner.OnChanged();
            public override void OnItemRangeChanged(int positionStart, int itemCount) => owner.OnRangeChanged(positionStart, itemCount);
            public override void OnItemRangeInserted(int positionStart, int itemCount) => owner.OnRangeInserted(positionStart, itemCount);
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => owner.OnRangeRemoved(positionStart, itemCount);
            public override void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) => owner.OnRangeMoved(fromPosition, toPosition);
        }

        public abstract class Adapter : Java.Lang.Object
        {
            readonly List<AdapterDataObserver> observers = new();
            protected Adapter() { }
            protected Adapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract int ItemCount { get; }
            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);
            public abstract void OnBindViewHolder(ViewHolder holder, int position);
            public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads) => OnBindViewHolder(holder, position);
            public virtual int GetItemViewType(int position) => 0;
            public virtual long GetItemId(int position) => NoId;
            public bool HasStableIds { get; set; }
            public virtual void OnViewRecycled(Java.Lang.Object holder) { }
            public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView) { }
            public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView) { }
            public void RegisterAdapterDataObserver(AdapterDataObserver observer) => observers.Add(observer);
            public void UnregisterAdapterDataObserver(AdapterDataObserver observer) => observers.Remove(observer);

            void Each(Action<AdapterDataObserver> a) { foreach (var o in observers.ToArray()) a(o); }
            public void NotifyDataSetChanged() => Each(o => o.OnChanged());
            public void NotifyItemChanged(int position) => Each(o => o.OnItemRangeChanged(position, 1));
            public void NotifyItemChanged(int position, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(position, 1, payload));
            public void NotifyItemRangeChanged(int positionStart, int itemCount) => Each(o => o.OnItemRangeChanged(positionStart, itemCount));
            public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => Each(o => o.OnItemRangeChanged(positionStart, itemCount, payload));
            public void NotifyItemInserted(int position) => Each(o => o.OnItemRangeInserted(position, 1));
            public void NotifyItemRangeInserted(int positionStart, int itemCount) => Each(o => o.OnItemRangeInserted(positionStart, itemCount));
            public void NotifyItemRemoved(int position) => Each(o => o.OnItemRangeRemoved(position, 1));
            public void NotifyItemRangeRemoved(int positionStart, int itemCount) => Each(o => o.OnItemRangeRemoved(positionStart, itemCount));
            public void NotifyItemMoved(int fromPosition, int toPosition) => Each(o => o.OnItemRangeMoved(fromPosition, toPosition, 1));
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(View itemView) { ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null"); }
            protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public View ItemView { get; }
            internal RecyclerView Owner;
            public int AdapterPosition => Owner?.PositionOf(this) ?? NoPosition;
            public int BindingAdapterPosition => AdapterPosition;
            public int ItemViewType { get; internal set; }
            public long ItemId { get; internal set; } = NoId;
            public bool IsRecyclable { get; private set; } = true;
        }

        public abstract class AdapterDataObserver : Java.Lang.Object
        {
            protected AdapterDataObserver() { }
            protected AdapterDataObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void OnChanged() { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount) { }
            public virtual void OnItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload) => OnItemRangeChanged(positionStart, itemCount);
            public virtual void OnItemRangeInserted(int positionStart, int itemCount) { }
            public virtual void OnItemRangeRemoved(int positionStart, int itemCount) { }
            public virtual void OnItemRangeMoved(int fromPosition, int toPosition, int itemCount) { }
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            protected LayoutManager() { }
            protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            internal RecyclerView RecyclerView;
            public int ChildCount => RecyclerView?.ChildCount ?? 0;
            public View GetChildAt(int index) => RecyclerView?.GetChildAt(index);
            public int ItemCount => RecyclerView?.GetAdapter()?.ItemCount ?? 0;
            public View FindViewByPosition(int position) => RecyclerView?.FindViewHolderForAdapterPosition(position)?.ItemView;
            public int GetPosition(View view) => RecyclerView?.GetChildAdapterPosition(view) ?? NoPosition;
            public virtual void ScrollToPosition(int position) { }
            public virtual bool CanScrollVertically() => false;
            public virtual bool CanScrollHorizontally() => false;
        }

        public sealed class Recycler : Java.Lang.Object { }

        public class State : Java.Lang.Object
        {
            public int ItemCount { get; internal set; }
        }

        public abstract class ItemDecoration : Java.Lang.Object
        {
            protected ItemDecoration() { }
            protected ItemDecoration(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state) => outRect.Set(0, 0, 0, 0);
            public virtual void OnDraw(Canvas c, RecyclerView parent, State state) { }
            public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state) { }
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            protected OnScrollListener() { }
            protected OnScrollListener(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }
            public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState) { }
        }

        public abstract class ItemAnimator : Java.Lang.Object
        {
            protected ItemAnimator() { }
            protected ItemAnimator(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public bool IsRunning => false;
        }

    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public int Orientation { get; set; }
        public bool ReverseLayout { get; set; }
        public int ScrollTargetPosition { get; private set; } = RecyclerView.NoPosition;
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        public override void ScrollToPosition(int position) => ScrollToPositionWithOffset(position, 0);

        /// <summary>As Android's: the scroll waits for the next layout, which puts the item's view at the offset (within the rows' extent).</summary>
        public void ScrollToPositionWithOffset(int position, int offset)
        {
            ScrollTargetPosition = position; pendingOffset = offset;
            RecyclerView?.RequestLayout();
        }
        int pendingOffset;

        internal void ScrollToPending()
        {
            var rv = RecyclerView;
            var v = ScrollTargetPosition == RecyclerView.NoPosition ? null : FindViewByPosition(ScrollTargetPosition);
            if (v == null || rv == null) return;
            ScrollTargetPosition = RecyclerView.NoPosition;
            var last = GetChildAt(ChildCount - 1);
            if (Orientation == Vertical) rv.ScrollTo(rv.ScrollX, Math.Clamp(v.Top - pendingOffset, 0, Math.Max(0, last.Bottom + rv.PaddingBottom - rv.Height)));
            else rv.ScrollTo(Math.Clamp(v.Left - pendingOffset, 0, Math.Max(0, last.Right + rv.PaddingRight - rv.Width)), rv.ScrollY);
        }

        bool Visible(View v, bool complete)
        {
            var rv = RecyclerView;
            int start = Orientation == Vertical ? v.Top - rv.ScrollY : v.Left - rv.ScrollX;
            int end = Orientation == Vertical ? v.Bottom - rv.ScrollY : v.Right - rv.ScrollX;
            int size = Orientation == Vertical ? rv.Height : rv.Width;
            return complete ? start >= 0 && end <= size : end > 0 && start < size;
        }

        int Find(bool first, bool complete)
        {
            if (RecyclerView == null) return RecyclerView.NoPosition;
            int n = ChildCount;
            for (int k = 0; k < n; k++)
            {
                int i = first ? k : n - 1 - k;
                var v = GetChildAt(i);
                if (Visible(v, complete)) return i;
            }
            return RecyclerView.NoPosition;
        }

        public int FindFirstVisibleItemPosition() => Find(true, false);
        public int FindLastVisibleItemPosition() => Find(false, false);
        public int FindFirstCompletelyVisibleItemPosition() => Find(true, true);
        public int FindLastCompletelyVisibleItemPosition() => Find(false, true);
    }

    public class GridLayoutManager : LinearLayoutManager
    {
        public GridLayoutManager(Context context, int spanCount) : base(context) { SpanCount = spanCount; }
        public GridLayoutManager(Context context, int spanCount, int orientation, bool reverseLayout) : base(context, orientation, reverseLayout) { SpanCount = spanCount; }
        public int SpanCount { get; set; }
        public SpanSizeLookup SpanSizeLookupValue { get; private set; }
        public abstract class SpanSizeLookup : Java.Lang.Object { public abstract int GetSpanSize(int position); }
    }

    /// <summary>Differences between two lists (Myers-style LCS on item identity), reported as insert/remove/change.</summary>
    public static class DiffUtil
    {
        public abstract class Callback : Java.Lang.Object
        {
            public abstract int OldListSize { get; }
            public abstract int NewListSize { get; }
            public abstract bool AreItemsTheSame(int oldItemPosition, int newItemPosition);
            public abstract bool AreContentsTheSame(int oldItemPosition, int newItemPosition);
            public virtual Java.Lang.Object GetChangePayload(int oldItemPosition, int newItemPosition) => null;
        }

        public static DiffResult CalculateDiff(Callback cb) => CalculateDiff(cb, true);

        public static DiffResult CalculateDiff(Callback cb, bool detectMoves)
        {
            int n = cb.OldListSize, m = cb.NewListSize;
            var lcs = new int[n + 1, m + 1];
            for (int i = n - 1; i >= 0; i--)
                for (int j = m - 1; j >= 0; j--)
                    lcs[i, j] = cb.AreItemsTheSame(i, j) ? lcs[i + 1, j + 1] + 1 : Math.Max(lcs[i + 1, j], lcs[i, j + 1]);
            var ops = new List<(char Op, int Old, int New)>();
            int a = 0, b = 0;
            while (a < n || b < m)
            {
                if (a < n && b < m && cb.AreItemsTheSame(a, b)) { ops.Add(('=', a, b)); a++; b++; }
                else if (b < m && (a == n || lcs[a, b + 1] >= lcs[a + 1, b])) { ops.Add(('+', a, b)); b++; }
                else { ops.Add(('-', a, b)); a++; }
            }
            return new DiffResult(cb, ops);
        }

        public sealed class DiffResult : Java.Lang.Object
        {
            readonly Callback cb;
            readonly List<(char Op, int Old, int New)> ops;
            internal DiffResult(Callback cb, List<(char Op, int Old, int New)> ops) { this.cb = cb; this.ops = ops; }

            public void DispatchUpdatesTo(RecyclerView.Adapter adapter) => DispatchUpdatesTo(new AdapterListUpdateCallback(adapter));

            /// <summary>Updates in list order, with positions as they are while applying.</summary>
            public void DispatchUpdatesTo(IListUpdateCallback updateCallback)
            {
                int pos = 0;
                foreach (var (op, o, nw) in ops)
                {
                    switch (op)
                    {
                        case '=':
                            if (!cb.AreContentsTheSame(o, nw)) updateCallback.OnChanged(pos, 1, cb.GetChangePayload(o, nw));
                            pos++;
                            break;
                        case '+': updateCallback.OnInserted(pos, 1); pos++; break;
                        case '-': updateCallback.OnRemoved(pos, 1); break;
                    }
                }
            }
        }
    }

    public interface IListUpdateCallback : IJavaObject
    {
        void OnInserted(int position, int count);
        void OnRemoved(int position, int count);
        void OnMoved(int fromPosition, int toPosition);
        void OnChanged(int position, int count, Java.Lang.Object payload);
    }

    public sealed class AdapterListUpdateCallback : Java.Lang.Object, IListUpdateCallback
    {
        readonly RecyclerView.Adapter adapter;
        public AdapterListUpdateCallback(RecyclerView.Adapter adapter) { this.adapter = adapter; }
        public void OnInserted(int position, int count) => adapter.NotifyItemRangeInserted(position, count);
        public void OnRemoved(int position, int count) => adapter.NotifyItemRangeRemoved(position, count);
        public void OnMoved(int fromPosition, int toPosition) => adapter.NotifyItemMoved(fromPosition, toPosition);
        public void OnChanged(int position, int count, Java.Lang.Object payload) => adapter.NotifyItemRangeChanged(position, count, payload);
    }

    /// <summary>Drag and swipe support: keeps its callback; the host runner drives the gestures.</summary>
    public class ItemTouchHelper : RecyclerView.ItemDecoration
    {
        public const int Up = 1, Down = 2, Left = 4, Right = 8, Start = 16, End = 32;
        public const int ActionStateIdle = 0, ActionStateSwipe = 1, ActionStateDrag = 2;

        public ItemTouchHelper(Callback callback) { CallbackValue = callback; }
        public Callback CallbackValue { get; }
        public RecyclerView AttachedTo { get; private set; }
        public void AttachToRecyclerView(RecyclerView recyclerView) => AttachedTo = recyclerView;
        public void StartDrag(RecyclerView.ViewHolder viewHolder) => CallbackValue.OnSelectedChanged(viewHolder, ActionStateDrag);

        public abstract class Callback : Java.Lang.Object
        {
            public static int MakeMovementFlags(int dragFlags, int swipeFlags) => MakeFlag(ActionStateIdle, swipeFlags | dragFlags) | MakeFlag(ActionStateSwipe, swipeFlags) | MakeFlag(ActionStateDrag, dragFlags);
            public static int MakeFlag(int actionState, int directions) => directions << (actionState * 8);
            public abstract int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder);
            public abstract bool OnMove(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, RecyclerView.ViewHolder target);
            public abstract void OnSwiped(RecyclerView.ViewHolder viewHolder, int direction);
            public virtual bool IsLongPressDragEnabled => true;
            public virtual bool IsItemViewSwipeEnabled => true;
            public virtual void OnSelectedChanged(RecyclerView.ViewHolder viewHolder, int actionState) { }
            public virtual void ClearView(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) { }
            public virtual void OnChildDraw(Canvas c, RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, float dX, float dY, int actionState, bool isCurrentlyActive) { }
            public virtual void OnMoved(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder, int fromPos, RecyclerView.ViewHolder target, int toPos, int x, int y) { }
        }

        public abstract class SimpleCallback : Callback
        {
            protected SimpleCallback(int dragDirs, int swipeDirs) { DefaultDragDirs = dragDirs; DefaultSwipeDirs = swipeDirs; }
            public int DefaultDragDirs { get; set; }
            public int DefaultSwipeDirs { get; set; }
            public virtual int GetSwipeDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => DefaultSwipeDirs;
            public virtual int GetDragDirs(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => DefaultDragDirs;
            public override int GetMovementFlags(RecyclerView recyclerView, RecyclerView.ViewHolder viewHolder) => MakeMovementFlags(GetDragDirs(recyclerView, viewHolder), GetSwipeDirs(recyclerView, viewHolder));
        }
    }
}
