/*
 * A list row that shows the search year followed by a searching caption while a calendar search
 * runs. It decides on each layout pass whether to show itself, using the RecyclerView layout
 * manager passed in at construction. A backward indicator is always shown, and a forward one is
 * hidden when the list top is in view and this row is the last visible item.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;
using Nito.AsyncEx;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Registers a fixed Java class name for this view so Java code and layout XML can refer to it
    /// by that name.
    /// </summary>
    [Register("jp/co/garvivik/views/CalendarSearchIndicator")]
    public class CalendarSearchIndicator : LinearLayout
    {
        private readonly TextView _textView;
        /// <summary>
        /// Starts at 0 and the setter skips equal values, so assigning 0 first leaves the inflated
        /// layout's text unchanged.
        /// </summary>
        private ushort _searchingYear = 0;
        private readonly string _seachingText;
        private readonly LinearLayoutManager _layoutManager;

        public CalendarSearchViewModel.Item.Indicator.IndicatorDirection Direction { get; set; }
        public int Position { get; set; }
        public ushort SearchingYear
        {
            get { return _searchingYear; }
            set
            {
                if (_searchingYear == value) { return; }

                _searchingYear = value;
                // The year digits are followed directly by the caption, with no separator.
                _textView.Text = $"{_searchingYear}{_seachingText}";
            }
        }

        public CalendarSearchIndicator(Context context, LinearLayoutManager layoutManager) : this(context, null, layoutManager) { }
        /// <summary>
        /// The XML constructor passes no layout manager, so AdjustVisibility returns at once and
        /// the view keeps whatever visibility it is given elsewhere.
        /// </summary>
        public CalendarSearchIndicator(Context context, IAttributeSet attrs) : this(context, attrs, null) { }
        public CalendarSearchIndicator(Context context, IAttributeSet attrs, LinearLayoutManager layoutManager) : base(context, attrs)
        {
            _layoutManager = layoutManager;
            LayoutInflater.From(context).Inflate(Resource.Layout.fragment_calendar_search_indicator_item, this, true);
            _textView = this.FindById<TextView>(Resource.Id.textView_content);
            _seachingText = context.GetString(Resource.String.calendar_search_seraching);
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Visibility is settled before the base lays out children, on every layout pass; the
            // checks in AdjustVisibility assign only changed values, which avoids redundant
            // visibility changes.
            AdjustVisibility();

            base.OnLayout(changed, l, t, r, b);
        }

        private void AdjustVisibility()
        {
            if (_layoutManager == null) { return; }

            if (Direction == CalendarSearchViewModel.Item.Indicator.IndicatorDirection.Backward)
            {
                if (Visibility != ViewStates.Visible)
                {
                    Visibility = ViewStates.Visible;
                }
                return;
            }

            // Position must hold this row's adapter position. For example, with first visible 0,
            // last visible 7 and Position 7 the row becomes Gone; with last visible 6, or first
            // visible 3, it becomes Visible.
            var isVisible = _layoutManager.FindFirstVisibleItemPosition() <= 1 && _layoutManager.FindLastVisibleItemPosition() == Position;
            if (isVisible)
            {
                if (Visibility != ViewStates.Gone)
                {
                    Visibility = ViewStates.Gone;
                }
            }
            else
            {
                if (Visibility != ViewStates.Visible)
                {
                    Visibility = ViewStates.Visible;
                }
            }
        }
    }
}
