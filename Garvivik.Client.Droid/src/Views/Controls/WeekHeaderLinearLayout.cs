/*
 * Week-header row that forces its seven day cells to the column widths AdornerDayWidthProvider
 * computes from the row's measured width. The widths are written into the children's layout params
 * before the normal LinearLayout measure pass runs.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Views.Calendar.Adorner;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// friend layout が計算してやった結果を強制的に適用するためのレイアウト
    /// </summary>
    [Register("jp/co/garvivik/views/controls/WeekHeaderLinearLayout")]
    [UsedImplicitly]
    public class WeekHeaderLinearLayout : LinearLayout
    {
        protected WeekHeaderLinearLayout(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public WeekHeaderLinearLayout(Context context) : base(context) { }
        public WeekHeaderLinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WeekHeaderLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public WeekHeaderLinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int count = ChildCount;
            // Widths are set only with exactly seven children, one per weekday; any other count
            // measures as a plain LinearLayout.
            if (count == 7)
            {
                // The provider is built from the width in the measure spec. For example, with 700
                // px available, each child i gets the width the provider returns for index i at
                // 700.
                int size = MeasureSpec.GetSize(widthMeasureSpec);
                var provider = new AdornerDayWidthProvider(size);
                for (int i = 0; i < count; i++)
                {
                    View child = GetChildAt(i);
                    ViewGroup.LayoutParams layout = child?.LayoutParameters;
                    if (layout != null)
                    {
                        layout.Width = provider.GetLeftAndWidth(i).width;
                        // This runs before base.OnMeasure so the same pass measures the children
                        // at the new widths. Children without layout params keep their own width.
                        child.LayoutParameters = layout;
                    }
                }
            }

            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
        }
    }
}
