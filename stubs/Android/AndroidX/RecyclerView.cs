// Stands in for AndroidX RecyclerView (AndroidX.RecyclerView.Widget). Plain: bounded along its
// orientation, the recycler view makes and binds the rows that fill it from its first visible one
// (and one screen more) as its children, binding others as a scroll brings them in; measured
// unbounded (in a scroll view), every row. No pool: rows going out are recycled and dropped.
// Adapter notifications rebuild the affected rows (a changed data set at the next looper turn). DiffUtil computes real list differences.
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

        /// <summary>
        /// Stored only: nothing here reads it, whereas AndroidX uses a fixed size to skip a full
        /// layout when the adapter reports item changes.
        /// </summary>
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
            first = offset = 0;
        }

        public LayoutManager GetLayoutManager() => layoutManager;
        public void SetLayoutManager(LayoutManager value) { Clear(); first = offset = 0; layoutManager = value; if (value != null) value.RecyclerView = this; RequestLayout(); }

        public void AddItemDecoration(ItemDecoration decor) => decorations.Add(decor);
        /// <summary>
        /// Neither overload requests a layout or invalidates here, unlike AndroidX, whose
        /// addItemDecoration marks the item insets dirty and requests a layout.
        /// </summary>
        public void AddItemDecoration(ItemDecoration decor, int index) => decorations.Insert(index, decor);
        public void AddOnScrollListener(OnScrollListener listener) => scrollListeners.Add(listener);
        public void RemoveOnScrollListener(OnScrollListener listener) => scrollListeners.Remove(listener);

        // The rows shown, as Android's layout keeps them: holders[k] is the adapter's item first + k, the
        // first row's line starting offset pixels past the padding (<= 0 when scrolled into it). Bounded
        // along its orientation the view holds the rows from its first visible one that fill it and a
        // phone's screen more; measured unbounded (in a scroll view) it holds every row.
        int first, offset, viewport, known, laidFirst = NoPosition, laidCount;
        int mainSpec, crossSpec;
        bool windowed;

        // The rows are made from the adapter as it is while they are made: notices the adapter
        // sends meanwhile (or while a rebuild waits) change nothing the rebuild won't make anew.
        bool rebuilding, rebuildPosted;
        bool Stale => rebuilding || rebuildPosted;

        /// <summary>Drops the rows; the next layout makes them again from the adapter.</summary>
        void Rebuild()
        {
            rebuildPosted = false;
            Clear();
            known = adapter?.ItemCount ?? 0;
            RequestLayout();
        }

        void Clear()
        {
            foreach (var h in holders) { adapter?.OnViewRecycled(h); h.Owner = null; }
            holders.Clear();
            RemoveAllViews();
        }

        void Insert(int position)
        {
            var type = adapter.GetItemViewType(position);
            var h = adapter.OnCreateViewHolder(this, type);
            h.ItemViewType = type;
            h.Owner = this;
            holders.Insert(position - first, h);
            AddView(h.ItemView, position - first);
            Bind(h, position);
        }

        void Make(int position) { Insert(position); MeasureRow(holders[position - first].ItemView); }

        void Bind(ViewHolder h, int position)
        {
            h.ItemId = adapter.HasStableIds ? adapter.GetItemId(position) : NoId;
            // Only the two-argument OnBindViewHolder is ever called here, so an adapter's override
            // of the payload overload is never reached and change payloads are dropped; AndroidX
            // always binds through the payload overload, whose default forwards to this one.
            adapter.OnBindViewHolder(h, position);
        }

        void Remove(int index)
        {
            var h = holders[index];
            holders.RemoveAt(index);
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
        internal void OnRangeChanged(int start, int count) { if (Stale) return; for (int p = Math.Max(start, first); p < start + count && p < first + holders.Count; p++) Bind(holders[p - first], p); }
        // As RecyclerView lays out the adapter's items as they are at layout time, the rows follow the
        // adapter's count: a notice that leaves the count they know out of step with it (the adapter
        // changed before its notices came) rebuilds the rows from the adapter. Items put in or taken
        // out before the first row shown move the rows' positions, not the rows; items put in where
        // no row is shown yet wait for the layout.
        internal void OnRangeInserted(int start, int count)
        {
            if (Stale) return;
            known += count;
            int k = start - first, room = windowed || holders.Count == 0 ? holders.Count - k : count;
            if (k < 0) first += count;
            else for (int i = 0; i < count && i < room && k + i <= holders.Count && start + i < adapter.ItemCount; i++) Insert(start + i);
            if (known != adapter.ItemCount) Rebuild(); else RequestLayout();
        }
        internal void OnRangeRemoved(int start, int count)
        {
            if (Stale) return;
            known -= count;
            int from = Math.Max(start, first) - first, to = Math.Min(start + count, first + holders.Count) - first;
            for (int i = from; i < to; i++) Remove(from);
            first -= Math.Clamp(first - start, 0, count);
            if (known != adapter.ItemCount) Rebuild(); else RequestLayout();
        }
        internal void OnRangeMoved(int from, int to)
        {
            if (Stale) return;
            int a = from - first, b = to - first, n = holders.Count;
            if (a >= 0 && a < n && b >= 0 && b < n)
            {
                var h = holders[a];
                holders.RemoveAt(a); holders.Insert(b, h);
                RemoveView(h.ItemView); AddView(h.ItemView, b);
            }
            else if (a >= 0 && a < n || b >= 0 && b < n || (a < 0) != (b < 0)) { Clear(); RequestLayout(); }
        }

        internal int PositionOf(ViewHolder h) => holders.IndexOf(h) is var i && i >= 0 ? first + i : NoPosition;

        public ViewHolder FindViewHolderForAdapterPosition(int position) => position >= first && position < first + holders.Count ? holders[position - first] : null;
        public ViewHolder GetChildViewHolder(View child) => holders.Find(h => h.ItemView == child);
        /// <summary>The touch helpers attached to the list, for the host runner's swipe.</summary>
        public List<ItemTouchHelper> HostTouchHelpers { get; } = new();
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
        /// <summary>
        /// Jumps at once through ScrollToPosition, with no animation and no settling scroll state,
        /// unlike AndroidX, which runs a smooth scroller over several frames.
        /// </summary>
        public virtual void SmoothScrollToPosition(int position) => ScrollToPosition(position);
        /// <summary>
        /// Moves at once through ScrollBy; AndroidX animates the distance over several frames.
        /// </summary>
        public virtual void SmoothScrollBy(int dx, int dy) => ScrollBy(dx, dy);

        /// <summary>As Android's: the rows move by the distance, within their extent; rows coming in are made and
        /// bound, rows going out recycled, and the scroll listeners told how far they moved.</summary>
        public override void ScrollBy(int x, int y)
        {
            int d = IsVertical ? y : x;
            if (!windowed || d == 0) return;
            offset -= d;
            d -= Fill();
            LayoutRows();
            Invalidate();
            if (d != 0) DispatchScrolled(IsVertical ? 0 : d, IsVertical ? d : 0);
        }
        public override bool CanScrollVertically(int direction) => IsVertical && CanScroll(direction);
        public override bool CanScrollHorizontally(int direction) => !IsVertical && CanScroll(direction);
        bool CanScroll(int direction) => windowed && (direction < 0 ? first > 0 || offset < 0 : first + holders.Count < (adapter?.ItemCount ?? 0) || offset + Extent() > Fit);

        // As LinearLayoutManager estimates them: the rows shown, their mean size taken for every row.
        float LineMean => holders.Count == 0 ? 0 : (float)Extent() / ((holders.Count + Spans - 1) / Spans);
        public int ComputeVerticalScrollRange() => IsVertical ? (int)(((adapter?.ItemCount ?? 0) + Spans - 1) / Spans * LineMean) : 0;
        public int ComputeVerticalScrollOffset() => IsVertical && holders.Count > 0 ? (int)Math.Round(first / Spans * LineMean - offset) : 0;

        // Measuring and laying out as LinearLayoutManager (GridLayoutManager: SpanCount rows to a line) does,
        // the rows one after another along the orientation; no decorations' offsets.
        bool IsVertical => layoutManager is not LinearLayoutManager l || l.Orientation == Vertical;
        int Spans => layoutManager is GridLayoutManager g ? Math.Max(1, g.SpanCount) : 1;
        int MainSize(View c) => IsVertical ? c.MeasuredHeight : c.MeasuredWidth;
        int LineSize(int line) { int size = 0; for (int i = line * Spans; i < (line + 1) * Spans && i < holders.Count; i++) size = Math.Max(size, MainSize(holders[i].ItemView)); return size; }
        int Lines => (holders.Count + Spans - 1) / Spans;
        // A view its layout gives no room keeps the rows of a phone's screen, so they can still be listed and tapped.
        int Fit => viewport > 0 ? viewport : Screen;
        int Screen => IsVertical ? new Android.Util.DisplayMetrics().HeightPixels : new Android.Util.DisplayMetrics().WidthPixels;
        int Extent() { int e = 0; for (int l = 0; l < Lines; l++) e += LineSize(l); return e; }

        void MeasureRow(View c)
        {
            bool vertical = IsVertical;
            int crossPad = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom;
            bool crossKnown = MeasureSpec.GetMode(crossSpec) != MeasureSpecMode.Unspecified;
            int cell = crossKnown ? Math.Max(0, MeasureSpec.GetSize(crossSpec) - crossPad) / Spans : 0;
            var lp = c.LayoutParameters ?? GenerateDefaultLayoutParams();
            int mainDim = vertical ? lp.Height : lp.Width;
            int cs = GetChildMeasureSpec(crossKnown ? MeasureSpec.MakeMeasureSpec(cell, MeasureSpecMode.Exactly) : crossSpec, 0, vertical ? lp.Width : lp.Height);
            int ms = mainDim >= 0 ? MeasureSpec.MakeMeasureSpec(mainDim, MeasureSpecMode.Exactly)
                : mainDim == LayoutParams.MatchParent && windowed ? MeasureSpec.MakeMeasureSpec(viewport, MeasureSpec.GetMode(mainSpec))
                : MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified);
            c.Measure(vertical ? cs : ms, vertical ? ms : cs);
        }

        /// <summary>Makes and binds the rows that fill the viewport from the first row's line and a phone's screen more
        /// (every row when unbounded), recycles those out of it, and keeps the rows within their extent;
        /// answers how far that kept them.</summary>
        int Fill()
        {
            int s = Spans, kept = 0, n = adapter?.ItemCount ?? 0, limit = windowed ? viewport + Screen : int.MaxValue;
            if (!windowed) offset = 0;
            if (!windowed && first != 0 || first % s != 0 || first > 0 && first >= n) { Clear(); first = windowed ? Math.Max(0, Math.Min(first, n - 1)) / s * s : 0; }
            rebuilding = true;
            try
            {
                while (true)
                {
                    for (; offset > 0 && first > 0; offset -= LineSize(0)) { first -= s; for (int i = 0; i < s; i++) Make(first + i); }
                    if (first == 0 && offset > 0) { kept -= offset; offset = 0; }
                    while (holders.Count > 0 && offset < 0 && offset + LineSize(0) <= 0 && (holders.Count > s || first + holders.Count < n))
                    {
                        offset += LineSize(0);
                        for (int i = 0; i < s && holders.Count > 0; i++) Remove(0);
                        first += s;
                    }
                    int end = offset + Extent();
                    while (end < limit && first + holders.Count < (n = adapter?.ItemCount ?? 0))
                    {
                        int line = holders.Count / s, before = LineSize(line);
                        do Make(first + holders.Count); while (holders.Count % s != 0 && first + holders.Count < n);
                        end += LineSize(line) - before;
                    }
                    if (!windowed || end >= Fit || first + holders.Count < n || first == 0 && offset == 0) break;
                    kept += Fit - end; offset += Fit - end;
                }
                while (windowed && Lines > 1 && offset + Extent() - LineSize(Lines - 1) >= limit)
                    for (int c = holders.Count - (Lines - 1) * s; c > 0; c--) Remove(holders.Count - 1);
            }
            finally { rebuilding = false; }
            known = n;
            return kept;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            bool vertical = IsVertical;
            mainSpec = vertical ? heightMeasureSpec : widthMeasureSpec; crossSpec = vertical ? widthMeasureSpec : heightMeasureSpec;
            int crossPad = vertical ? PaddingLeft + PaddingRight : PaddingTop + PaddingBottom, mainPad = vertical ? PaddingTop + PaddingBottom : PaddingLeft + PaddingRight;
            windowed = MeasureSpec.GetMode(mainSpec) != MeasureSpecMode.Unspecified;
            viewport = Math.Max(0, MeasureSpec.GetSize(mainSpec) - mainPad);
            if (rebuildPosted) Rebuild();
            foreach (var h in holders) MeasureRow(h.ItemView);
            ScrollToPending();
            Fill();
            int cross = 0;
            foreach (var h in holders) cross = Math.Max(cross, vertical ? h.ItemView.MeasuredWidth : h.ItemView.MeasuredHeight);
            int main = ResolveSize(Math.Max(0, offset + Extent()) + mainPad, mainSpec);
            cross = ResolveSize(cross * Spans + crossPad, crossSpec);
            SetMeasuredDimension(vertical ? cross : main, vertical ? main : cross);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int laid = laidFirst, count = laidCount;
            viewport = Math.Max(0, IsVertical ? b - t - PaddingTop - PaddingBottom : r - l - PaddingLeft - PaddingRight);
            ScrollToPending();
            Fill();
            LayoutRows();
            // as Android's layout, a change of the rows shown is told to the scroll listeners (after the layout here)
            if (laid != first || count != holders.Count) Post(() => DispatchScrolled(0, 0));
        }

        /// <summary>A scroll LinearLayoutManager was asked for waits for a layout with items; it puts the item at the offset.</summary>
        void ScrollToPending()
        {
            if (layoutManager is not LinearLayoutManager lm || lm.ScrollTargetPosition == NoPosition || (adapter?.ItemCount ?? 0) == 0) return;
            if (windowed && lm.ScrollTargetPosition >= 0 && lm.ScrollTargetPosition < adapter.ItemCount)
            {
                int position = lm.ScrollTargetPosition - lm.ScrollTargetPosition % Spans, k = position - first;
                if (k < 0 || k >= holders.Count) Clear();
                else for (int i = 0; i < k; i++) Remove(0);
                first = position; offset = lm.PendingOffset;
            }
            lm.ScrollTargetPosition = NoPosition;
        }

        void LayoutRows()
        {
            bool vertical = IsVertical;
            int cell = (vertical ? Width - PaddingLeft - PaddingRight : Height - PaddingTop - PaddingBottom) / Spans;
            int pos = (vertical ? PaddingTop : PaddingLeft) + offset, line = 0;
            for (int i = 0; i < ChildCount; i++)
            {
                var c = GetChildAt(i);
                int across = (i % Spans) * cell + (vertical ? PaddingLeft : PaddingTop);
                int x = vertical ? across : pos, y = vertical ? pos : across;
                c.Layout(x, y, x + c.MeasuredWidth, y + c.MeasuredHeight);
                line = Math.Max(line, vertical ? c.MeasuredHeight : c.MeasuredWidth);
                if (i % Spans == Spans - 1 || i == ChildCount - 1) { pos += line; line = 0; }
            }
            laidFirst = first; laidCount = holders.Count;
        }

        /// <summary>As Android's dispatchOnScrolled: the view's scroll-change listeners (its scroll stays 0, 0), then the scroll listeners.</summary>
        void DispatchScrolled(int dx, int dy)
        {
            base.OnScrollChanged(ScrollX, ScrollY, ScrollX, ScrollY);
            foreach (var s in scrollListeners.ToArray()) s.OnScrolled(this, dx, dy);
            ScrollEvent?.Invoke(this, new ScrollEventArgs(dx, dy));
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
            /// <summary>
            /// The item count is dropped and only the one item at fromPosition moves here; AndroidX
            /// throws IllegalArgumentException when a move notice names more than one item.
            /// </summary>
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
            /// <summary>
            /// A plain settable flag here; AndroidX's setHasStableIds throws IllegalStateException
            /// while observers are registered, that is, once the adapter is attached to a recycler
            /// view.
            /// </summary>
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
            /// <summary>
            /// Always true, since there is no SetIsRecyclable here as there is in AndroidX.
            /// </summary>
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
            /// <summary>
            /// Always false here, as nothing animates; in AndroidX it is abstract, and
            /// DefaultItemAnimator reports whether animations are pending or running.
            /// </summary>
            public bool IsRunning => false;
        }

    }

    public class DefaultItemAnimator : RecyclerView.ItemAnimator
    {
        /// <summary>
        /// Stored only: no change animation ever runs here.
        /// </summary>
        public bool SupportsChangeAnimations { get; set; } = true;
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;

        public LinearLayoutManager(Context context) : this(context, Vertical, false) { }
        public LinearLayoutManager(Context context, int orientation, bool reverseLayout) { Orientation = orientation; ReverseLayout = reverseLayout; }
        public int Orientation { get; set; }
        /// <summary>
        /// Stored only: the rows are always laid out from the start here, unlike AndroidX, which
        /// lays them out from the end when this is true.
        /// </summary>
        public bool ReverseLayout { get; set; }
        public int ScrollTargetPosition { get; internal set; } = RecyclerView.NoPosition;
        public override bool CanScrollVertically() => Orientation == Vertical;
        public override bool CanScrollHorizontally() => Orientation == Horizontal;
        /// <summary>
        /// Always puts the item at the start edge (offset 0) here; AndroidX's scrollToPosition
        /// instead scrolls only as far as makes the item visible, aligning it to the nearer edge,
        /// and leaves a fully visible item where it is.
        /// </summary>
        public override void ScrollToPosition(int position) => ScrollToPositionWithOffset(position, 0);

        /// <summary>As Android's: the scroll waits for the next layout, which puts the item's view at the offset (within the rows' extent).</summary>
        public void ScrollToPositionWithOffset(int position, int offset)
        {
            ScrollTargetPosition = position; PendingOffset = offset;
            RecyclerView?.RequestLayout();
        }
        internal int PendingOffset;

        /// <summary>Whether the row's view shows (wholly) between the recycler view's paddings.</summary>
        bool Visible(View v, bool complete)
        {
            var rv = RecyclerView;
            int start = Orientation == Vertical ? v.Top : v.Left, end = Orientation == Vertical ? v.Bottom : v.Right;
            int from = Orientation == Vertical ? rv.PaddingTop : rv.PaddingLeft, to = Orientation == Vertical ? rv.Height - rv.PaddingBottom : rv.Width - rv.PaddingRight;
            return complete ? start >= from && end <= to : end > from && start < to;
        }

        int Find(bool first, bool complete)
        {
            if (RecyclerView == null) return RecyclerView.NoPosition;
            int n = ChildCount;
            for (int k = 0; k < n; k++)
            {
                var v = GetChildAt(first ? k : n - 1 - k);
                if (Visible(v, complete)) return GetPosition(v);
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
        /// <summary>
        /// Never set, and there is no setter, so every item takes one cell of a line here; AndroidX
        /// lets a span size lookup give an item several spans.
        /// </summary>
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

        /// <summary>
        /// detectMoves is ignored: a moved item always comes out as a removal and an insertion,
        /// whereas AndroidX reports it through OnMoved when detectMoves is true.
        /// </summary>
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
                // Each update goes out with a count of one; AndroidX batches adjacent updates of
                // one kind into single range notices before they reach the callback.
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
        /// <summary>
        /// Only recorded for the host runner: the helper is not added as an item decoration or
        /// touch listener here, as AndroidX's attachToRecyclerView does, so gestures reach the
        /// callback only through HostSwipe and StartDrag.
        /// </summary>
        public void AttachToRecyclerView(RecyclerView recyclerView) { AttachedTo?.HostTouchHelpers.Remove(this); AttachedTo = recyclerView; recyclerView?.HostTouchHelpers.Add(this); }

        /// <summary>A finger swiping a row away that way (Left, Right), as the host runner gives it: taken when the callback
        /// lets that row swipe so (Start and End are Left and Right, the layout being left to right).</summary>
        public bool HostSwipe(RecyclerView.ViewHolder holder, int direction)
        {
            int dirs = CallbackValue.GetMovementFlags(AttachedTo, holder) >> 8 & 0xff;
            if ((dirs & Start) != 0) dirs |= Left;
            if ((dirs & End) != 0) dirs |= Right;
            if (!CallbackValue.IsItemViewSwipeEnabled || (dirs & direction) == 0) return false;
            CallbackValue.OnSelectedChanged(holder, ActionStateSwipe);
            CallbackValue.OnSwiped(holder, direction);
            CallbackValue.OnSelectedChanged(null, ActionStateIdle);
            CallbackValue.ClearView(AttachedTo, holder);
            return true;
        }
        /// <summary>
        /// Selects the row for dragging without checking the callback's drag flags, and no OnMove
        /// follows here; AndroidX first checks that the holder has drag flags and is a child of the
        /// attached recycler view.
        /// </summary>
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
