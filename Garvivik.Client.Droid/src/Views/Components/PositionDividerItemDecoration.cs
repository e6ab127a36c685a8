/*
 * An item decoration that draws the theme's list divider at the top or bottom of each RecyclerView
 * item. The kind for each adapter position comes from a callback: None skips, FullBleed spans the
 * width, and Inset shifts the left edge by InsetDividerMargin. GetItemOffsets reserves the
 * divider's height on the chosen side. OnDraw paints into that space and follows each child's
 * TranslationY during animations. With IgnoreEdgeDivider, drawing skips the top divider of the
 * first item or the bottom divider of the last.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Views.Helpers;
using System;

namespace Garvivik.Client.Droid.Views.Components
{
    public class PositionDividerItemDecoration : RecyclerView.ItemDecoration
    {
        public enum DividerKind
        {
            None, // このアイテムの区切りは不要
            FullBleed,
            Inset // ラベルよりインデントする
        }

        public enum DividerLocation
        {
            Top,
            Bottom
        }

        private readonly Drawable _divider;
        private readonly Func<RecyclerView, int, DividerKind> _dividerKindForAdapterPosition;

        /// <summary>
        /// アイテムの上下どちらにあるかを指定します。
        /// </summary>
        public DividerLocation Location { get; set; }

        /// <summary>
        /// 最初に現れるDividerを抑止します。
        /// </summary>
        public bool IgnoreEdgeDivider { get; set; } = true;

        /// <summary>
        /// <see cref="DividerKind.Inset"/>指定時のマージン
        /// </summary>
        public int InsetDividerMargin { get; set; } = (int)ViewHelper.DipToPixels(72);

        public PositionDividerItemDecoration(Context context, Func<RecyclerView, int, DividerKind> dividerKindForAdapterPosition)
        {
            _dividerKindForAdapterPosition = dividerKindForAdapterPosition;

            // Reads android:listDivider from the context's theme; the typed array is recycled once
            // the drawable is taken.
            var typedArray = context.ObtainStyledAttributes(new[] { global::Android.Resource.Attribute.ListDivider });
            _divider = typedArray.GetDrawable(0);
            typedArray.Recycle();
        }

        public override void OnDraw(Canvas c, RecyclerView parent, RecyclerView.State state)
        {
            if (parent.GetLayoutManager() == null)
                return;

            c.Save();

            int left;
            int right;

            // With clipToPadding, dividers stay inside the padded area, matching where children
            // are clipped.
            if (parent.ClipToPadding)
            {
                left = parent.PaddingLeft;
                right = parent.Width - parent.PaddingRight;
                c.ClipRect(left, parent.PaddingTop, right, parent.Height - parent.PaddingBottom);
            }
            else
            {
                left = 0;
                right = parent.Width;
            }

            // The item count is needed only to find the last position for a bottom edge; with 5
            // items, position 4 draws none.
            var count = IgnoreEdgeDivider && Location == DividerLocation.Bottom ? parent.GetAdapter().ItemCount : 0;

            foreach (var child in parent.EnumerateChildren())
            {
                var position = parent.GetChildAdapterPosition(child);

                // 端のDividerを抑止
                DividerKind GetDividerKind()
                {
                    if (IgnoreEdgeDivider)
                    {
                        if (Location == DividerLocation.Top && position == 0)
                        {
                            // 一番上に一項目だけ。Dividerを描画しない
                            return DividerKind.None;
                        }

                        if (Location == DividerLocation.Bottom && position == count - 1)
                        {
                            // 一番したに一項目だけ。Dividerを描画しない
                            return DividerKind.None;
                        }
                    }

                    return _dividerKindForAdapterPosition(parent, position);
                }

                // Children with no adapter position, such as ones being removed, are skipped.
                if (position < 0) continue;

                var dividerKind = GetDividerKind();

                if (dividerKind == DividerKind.None) continue;

                var outRect = new Rect();
                parent.GetDecoratedBoundsWithMargins(child, outRect);

                // For Bottom, a child whose decorated bottom is 200 with a 2 px divider draws from
                // 198 to 200, shifted by its rounded TranslationY.
                var top = (Location == DividerLocation.Top ? outRect.Top : outRect.Bottom - _divider.IntrinsicHeight) + (int)Math.Round(child.TranslationY);
                var bottom = top + _divider.IntrinsicHeight;
                _divider.SetBounds(
                    left + (dividerKind == DividerKind.Inset ? InsetDividerMargin : 0),
                    top,
                    right,
                    bottom);
                _divider.Draw(c);
            }

            c.Restore();
        }

        public override void GetItemOffsets(Rect outRect, global::Android.Views.View view, RecyclerView parent, RecyclerView.State state)
        {
            var position = parent.GetChildAdapterPosition(view);
            if (position < 0) return;

            // Items whose kind is None reserve no space.
            if (_dividerKindForAdapterPosition(parent, position) == DividerKind.None) return;

            outRect.Set(0, Location == DividerLocation.Top ? _divider!.IntrinsicHeight : 0, 0, Location == DividerLocation.Bottom ? _divider!.IntrinsicHeight : 0);
        }
    }
}
