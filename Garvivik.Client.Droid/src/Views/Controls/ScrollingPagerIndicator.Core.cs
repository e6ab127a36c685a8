/*
 * Draws a centred row of page dots and moves a larger selected dot as a pager scrolls. The state
 * is _itemCount, _currentPosition and _currentOffset. SetDotCount changes the count and asks for a
 * new layout, and OnPageScrolled moves the selection. OnMeasure sizes the view from the count, and
 * OnDraw paints from all three fields. RecyclerViewAttacher drives these calls: it sets the count
 * from the adapter and pushes position and offset on each scroll. When the adapter's data changes,
 * it asks the indicator to reattach.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using AndroidX.RecyclerView.Widget;

namespace Garvivik.Client.Droid.Views.Controls;

/// <summary>
/// Row of page dots under a paged list: one dot per page, the current page in SelectedDotColor.
/// A pager is followed through an attacher; AttachToRecyclerView attaches to a horizontal
/// RecyclerView whose items are the pages.
/// </summary>
public partial class ScrollingPagerIndicator
{
    /// <summary>
    /// Both sizes are in dp and are multiplied by Density before use.
    /// </summary>
    private const float _dotSizeDp = 6f;
    private const float _dotSpacingDp = 6f;

    /// <summary>
    /// One Paint is reused for plain and selected dots. OnDraw sets its colour before each pass.
    /// </summary>
    private readonly Paint _paint = new Paint(PaintFlags.AntiAlias);
    /// <summary>
    /// _currentAttacher is what DetachFromPager undoes, and _attachRunnable is what ReattachToPager
    /// replays. Both are null when nothing is attached.
    /// </summary>
    private IPagerAttacher? _currentAttacher;
    private Action? _attachRunnable;
    private int _itemCount;
    private int _currentPosition;
    private float _currentOffset;
    private Color _dotColor = Color.Gray;
    private Color _selectedDotColor = Color.Black;

    public ScrollingPagerIndicator(Context context)
        : this(context, null)
    {
    }

    public ScrollingPagerIndicator(Context context, IAttributeSet? attrs)
        : base(context, attrs)
    {
    }

    protected ScrollingPagerIndicator(IntPtr javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public Color DotColor
    {
        get => _dotColor;
        set
        {
            _dotColor = value;
            // Only a repaint is needed, because colour does not change the measured size.
            Invalidate();
        }
    }

    public Color SelectedDotColor
    {
        get => _selectedDotColor;
        set
        {
            _selectedDotColor = value;
            Invalidate();
        }
    }

    /// <summary>
    /// Each call makes a new attacher. It does not reuse the one already following a pager.
    /// </summary>
    public void AttachToRecyclerView(RecyclerView recyclerView) => AttachToPager(recyclerView, new RecyclerViewAttacher());

    /// <summary>
    /// Stops following the current pager; the dots keep their last state until attached again.
    /// </summary>
    public void DetachFromPager()
    {
        // The attacher removes its listeners first. Clearing _attachRunnable after that turns
        // ReattachToPager into a no-op until the indicator is attached again.
        _currentAttacher?.DetachFromPager();
        _currentAttacher = null;
        _attachRunnable = null;
    }

    /// <summary>
    /// Attaches again to the same pager, for when its page count changed.
    /// </summary>
    public void ReattachToPager() => _attachRunnable?.Invoke();

    public void SetDotCount(int count)
    {
        // An unchanged count returns early, which avoids a needless relayout when the adapter
        // reports a change that keeps the size.
        if (_itemCount == count)
            return;
        _itemCount = count;
        // The position is clamped into the new range. For example, a count of 3 with position 5
        // gives min(5, 2) = 2. A count of 0 gives max(0, -1) = 0.
        _currentPosition = Math.Max(0, Math.Min(_currentPosition, count - 1));
        // Width depends on the count, so the view must be measured again as well as redrawn.
        RequestLayout();
        Invalidate();
    }

    /// <summary>
    /// The offset (0 to 1) moves the selection part of the way to the next dot.
    /// </summary>
    public void OnPageScrolled(int page, float offset)
    {
        // Neither value is clamped here. OnDraw clamps both when painting.
        _currentPosition = page;
        _currentOffset = offset;
        Invalidate();
    }

    /// <summary>
    /// Falls back to 1 when Resources or DisplayMetrics is null, so sizes are then taken as raw
    /// pixels.
    /// </summary>
    private float Density => Resources?.DisplayMetrics?.Density ?? 1f;

    protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
    {
        var dotSize = _dotSizeDp * Density;
        var spacing = _dotSpacingDp * Density;
        var count = Math.Max(0, _itemCount);
        // For example, at density 2 with 4 dots, dots and gaps are 12 px each. The width is 4×12 +
        // 3×12 = 84 plus the horizontal padding. A count of 0 leaves only the padding.
        var width = (int)Math.Ceiling(count * dotSize + Math.Max(0, count - 1) * spacing) + PaddingLeft + PaddingRight;
        var height = (int)Math.Ceiling(dotSize) + PaddingTop + PaddingBottom;
        // ResolveSize lets the parent's exact or maximum size override the natural size computed
        // above.
        SetMeasuredDimension(ResolveSize(width, widthMeasureSpec), ResolveSize(height, heightMeasureSpec));
    }

    protected override void OnDraw(Canvas canvas)
    {
        base.OnDraw(canvas);
        // Nothing is drawn for zero or one page, although the view still takes its measured space.
        if (_itemCount <= 1)
            return;

        var dotSize = _dotSizeDp * Density;
        var spacing = _dotSpacingDp * Density;
        var radius = dotSize / 2f;
        var totalWidth = _itemCount * dotSize + (_itemCount - 1) * spacing;
        // Centres the row inside the padded width. For example, with Width 200, no padding and
        // totalWidth 84, left is 58.
        var left = PaddingLeft + (Width - PaddingLeft - PaddingRight - totalWidth) / 2f;
        var centerY = PaddingTop + (Height - PaddingTop - PaddingBottom) / 2f;

        _paint.Color = _dotColor;
        for (var i = 0; i < _itemCount; i++)
        {
            // Dot i is centred at left + radius + i·(dot + gap). With the numbers above, that
            // gives 64, 88 and so on.
            canvas.DrawCircle(left + radius + i * (dotSize + spacing), centerY, radius, _paint);
        }

        // The selected dot is drawn over the plain ones, moved by the scroll offset.
        var selected = Math.Max(0, Math.Min(_currentPosition, _itemCount - 1)) + Math.Max(0f, Math.Min(_currentOffset, 1f));
        _paint.Color = _selectedDotColor;
        // The selected dot is 1.2 times the normal radius. With page 1 and offset 0.5, selected is
        // 1.5 and the centre is 58 + 6 + 1.5×24 = 100.
        canvas.DrawCircle(left + radius + selected * (dotSize + spacing), centerY, radius * 1.2f, _paint);
    }

    public interface IPagerAttacher
    {
        void DetachFromPager();
    }

    /// <summary>
    /// The non-generic base lets the indicator keep and detach an attacher without knowing its
    /// pager type.
    /// </summary>
    public interface IPagerAttacher<in T> : IPagerAttacher where T : class
    {
        void AttachToPager(ScrollingPagerIndicator indicator, T pager);
    }

    public abstract partial class PagerAttacher<T> : IPagerAttacher<T>
    {
        public abstract void AttachToPager(ScrollingPagerIndicator indicator, T pager);

        public abstract void DetachFromPager();
    }

    /// <summary>
    /// Follows a RecyclerView whose items are the pages: the dot count is the adapter's item count,
    /// and the page is the first visible item, with the scrolled-off part of it as the offset.
    /// </summary>
    private class RecyclerViewAttacher : PagerAttacher<RecyclerView>
    {
        private ScrollingPagerIndicator? _indicator;
        private RecyclerView? _recyclerView;
        private RecyclerView.Adapter? _adapter;
        private ScrollListener? _scrollListener;
        private DataObserver? _dataObserver;

        public override void AttachToPager(ScrollingPagerIndicator indicator, RecyclerView pager)
        {
            _indicator = indicator;
            _recyclerView = pager;
            _adapter = pager.GetAdapter();
            // The dot count is set once from the adapter present at attach time, and is 0 when
            // there is none.
            indicator.SetDotCount(_adapter?.ItemCount ?? 0);
            _scrollListener = new ScrollListener(this);
            pager.AddOnScrollListener(_scrollListener);
            if (_adapter != null)
            {
                // An observer is registered only when there is an adapter. A later adapter swap is
                // not followed.
                _dataObserver = new DataObserver(indicator);
                _adapter.RegisterAdapterDataObserver(_dataObserver);
            }
            // Runs once immediately, so the dots reflect the current scroll position before any
            // scroll event arrives.
            Update();
        }

        public override void DetachFromPager()
        {
            // Listeners are removed before the references are cleared. Otherwise the RecyclerView
            // and adapter would keep calling into this attacher.
            if (_scrollListener != null)
                _recyclerView?.RemoveOnScrollListener(_scrollListener);
            if (_dataObserver != null)
                _adapter?.UnregisterAdapterDataObserver(_dataObserver);
            _scrollListener = null;
            _dataObserver = null;
            _adapter = null;
            _recyclerView = null;
            _indicator = null;
        }

        private void Update()
        {
            // Returns without change after detach, or when the layout manager is not a
            // LinearLayoutManager.
            if (_indicator == null || _recyclerView?.GetLayoutManager() is not LinearLayoutManager layoutManager)
                return;
            var position = layoutManager.FindFirstVisibleItemPosition();
            // An empty or not yet laid-out list reports NoPosition, and the indicator is then left
            // as it was.
            if (position == RecyclerView.NoPosition)
                return;
            var child = layoutManager.FindViewByPosition(position);
            // The offset is the share of the first visible page scrolled off to the left. For
            // example, Left −250 with Width 1000 gives 0.25. A missing child or one of zero width
            // gives 0.
            var offset = child != null && child.Width > 0 ? -(float)child.Left / child.Width : 0f;
            UpdateIndicatorOnPagerScrolled(_indicator, position, offset);
        }

        private class ScrollListener : RecyclerView.OnScrollListener
        {
            private readonly RecyclerViewAttacher _attacher;

            public ScrollListener(RecyclerViewAttacher attacher) => _attacher = attacher;

            /// <summary>
            /// Every scroll step, in either direction, recomputes position and offset from the
            /// layout.
            /// </summary>
            public override void OnScrolled(RecyclerView recyclerView, int dx, int dy) => _attacher.Update();
        }

        private class DataObserver : RecyclerView.AdapterDataObserver
        {
            private readonly ScrollingPagerIndicator _indicator;

            public DataObserver(ScrollingPagerIndicator indicator) => _indicator = indicator;

            /// <summary>
            /// Only the whole-data-set notification triggers a reattach. The item-range
            /// notifications keep the base class behaviour.
            /// </summary>
            public override void OnChanged() => _indicator.ReattachToPager();
        }
    }
}
