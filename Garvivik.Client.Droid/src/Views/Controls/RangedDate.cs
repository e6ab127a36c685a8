/*
 * TableLayout control that shows a start and an end date-time with an arrow between them, inflated
 * from control_ranged_date. Each of the four value properties stores its value and redraws through
 * UpdateTextView, so they can be set in any order. Taps on the four containers become four events.
 * A main area raises its date event in all-day mode and its time event otherwise, and a sub area
 * raises its date event. When neither value is set, it shows placeholder text in the secondary
 * color.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views.Controls
{
    /// <summary>
    /// Register gives the class a fixed Java name, so XML layouts can refer to it by that name.
    /// </summary>
    [Register("jp/co/garvivik/views/controls/RangedDate")]
    public class RangedDate : TableLayout
    {
        public event EventHandler? StartsAtDateClick;
        public event EventHandler? StartsAtTimeClick;
        public event EventHandler? EndsAtDateClick;
        public event EventHandler? EndsAtTimeClick;
        private readonly TextView _startMain;
        private readonly View _startMainContainer;
        private readonly TextView _startSub;
        private readonly View _startSubContainer;
        private readonly TextView _endMain;
        private readonly View _endMainContainer;
        private readonly TextView _endSub;
        private readonly View _endSubContainer;
        private readonly ImageView _arrow;
        /// <summary>
        /// In all-day mode, times are dropped and both columns show date and weekday.
        /// </summary>
        private bool _isAllday;
        /// <summary>
        /// When true, the end column is hidden if the end equals the start after all-day
        /// truncation.
        /// </summary>
        private bool _hideEndsAtOnSameValue;
        private UserDateTime? _startsAt;
        private UserDateTime? _endsAt;

        public bool IsAllday
        {
            get => _isAllday;
            set
            {
                _isAllday = value;
                UpdateTextView();
            }
        }

        public bool HideEndsAtOnSameValue
        {
            get => _hideEndsAtOnSameValue;
            set
            {
                _hideEndsAtOnSameValue = value;
                UpdateTextView();
            }
        }

        public UserDateTime? StartsAt
        {
            get => _startsAt;
            set
            {
                _startsAt = value;
                UpdateTextView();
            }
        }

        public UserDateTime? EndsAt
        {
            get => _endsAt;
            set
            {
                _endsAt = value;
                UpdateTextView();
            }
        }

        public RangedDate(Context context)
            : this(context, null)
        {
        }

        public RangedDate(Context context, IAttributeSet? attrs)
            : base(context, attrs)
        {
            // Passing attachToRoot true makes the inflated views children of this TableLayout. The
            // lookups below depend on that.
            LayoutInflater.From(context)?.Inflate(Resource.Layout.control_ranged_date, this, true);
            _startMain = this.FindById<TextView>(Resource.Id.main1);
            _startMainContainer = this.FindById<View>(Resource.Id.main1Container);
            _startSub = this.FindById<TextView>(Resource.Id.sub1);
            _startSubContainer = this.FindById<View>(Resource.Id.sub1Container);
            _endMain = this.FindById<TextView>(Resource.Id.main2);
            _endMainContainer = this.FindById<View>(Resource.Id.main2Container);
            _endSub = this.FindById<TextView>(Resource.Id.sub2);
            _endSubContainer = this.FindById<View>(Resource.Id.sub2Container);
            _arrow = this.FindById<ImageView>(Resource.Id.arrow);

            // The main area opens the date picker in all-day mode and the time picker otherwise.
            _startMainContainer.Click += (_, __) =>
            {
                if (IsAllday)
                {
                    StartsAtDateClick?.Invoke(this, EventArgs.Empty);
                    return;
                }

                StartsAtTimeClick?.Invoke(this, EventArgs.Empty);
            };
            _startSubContainer.Click += (_, __) => StartsAtDateClick?.Invoke(this, EventArgs.Empty);
            _endMainContainer.Click += (_, __) =>
            {
                if (IsAllday)
                {
                    EndsAtDateClick?.Invoke(this, EventArgs.Empty);
                    return;
                }

                EndsAtTimeClick?.Invoke(this, EventArgs.Empty);
            };
            _endSubContainer.Click += (_, __) => EndsAtDateClick?.Invoke(this, EventArgs.Empty);
        }

        private void UpdateTextView()
        {
            // The control's own Clickable is read once and used as a master switch: it caps the
            // sub containers and sets both main containers at the end.
            var clickable = Clickable;

            if (StartsAt != null || EndsAt != null)
            {
                // A missing value mirrors the other one. For example, with only StartsAt 10:00
                // both columns show 10:00, and HideEndsAtOnSameValue would hide the end column.
                var startsAt = StartsAt ?? EndsAt!.Value;
                var endsAt = EndsAt ?? StartsAt!.Value;

                if (_isAllday)
                {
                    // Truncating to the date makes the equality check below ignore times. For
                    // example, 9:00 and 18:00 on the same day compare equal in all-day mode.
                    startsAt = startsAt.Date.ToUserDateTime();
                    endsAt = endsAt.Date.ToUserDateTime();
                    _startMain.Text = startsAt.Date.ToShortString();
                    _startMain.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Large);
                    _startSub.Text = startsAt.Date.DayOfWeek.ToName();
                    // Sub labels are not tappable in all-day mode, so their touch-feedback
                    // background is removed.
                    _startSub.Background = null;
                    _endMain.Text = endsAt.Date.ToShortString();
                    _endMain.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Large);
                    _endSub.Text = endsAt.Date.DayOfWeek.ToName();
                    _endSub.Background = null;
                }
                else
                {
                    _startMain.Text = startsAt.ToTimeString();
                    _startMain.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Medium);
                    _startSub.Text = startsAt.Date.ToShortWithDayString();
                    _endMain.Text = endsAt.ToTimeString();
                    _endMain.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Medium);
                    _endSub.Text = endsAt.Date.ToShortWithDayString();

                    // The theme's selectableItemBackground is resolved so the tappable sub labels
                    // show touch feedback. One TypedValue is reused for both labels.
                    var value = new TypedValue();
                    _startSub.Context!.Theme!.ResolveAttribute(Resource.Attribute.selectableItemBackground, value, true);
                    _startSub.SetBackgroundResource(value.ResourceId);
                    _endSub.Context!.Theme!.ResolveAttribute(Resource.Attribute.selectableItemBackground, value, true);
                    _endSub.SetBackgroundResource(value.ResourceId);
                }

                // Sub areas accept taps only outside all-day mode, and only when the whole control
                // is clickable.
                _startSubContainer.Clickable = _endSubContainer.Clickable = !_isAllday && clickable;
                var showEndsAt = !HideEndsAtOnSameValue || startsAt != endsAt;

                // Invisible keeps the hidden views' space, so the start column stays where it is.
                _endMain.Visibility = _endSub.Visibility = _arrow.Visibility = showEndsAt ? ViewStates.Visible : ViewStates.Invisible;
                // Colors are set again because the empty branch switches the start texts to the
                // secondary color.
                var color = new Color(ContextCompat.GetColor(Context!, Resource.Color.text_on_surface));
                _startMain.SetTextColor(color);
                _startSub.SetTextColor(color);
                _endMain.SetTextColor(color);
                _endSub.SetTextColor(color);
            }
            else
            {
                // Placeholder state: only the start column shows text. The end texts keep their
                // old values but are hidden below.
                _startSub.Text = "設定なし";
                _startMain.Text = "期限";
                _startMain.SetTextAppearance(Resource.Style.TextAppearance_AppCompat_Large);
                _startSub.Background = _endSub.Background = null;
                _startSubContainer.Clickable = _endSubContainer.Clickable = false;
                _endMain.Visibility = _endSub.Visibility = _arrow.Visibility = ViewStates.Invisible;
                var disableColor = new Color(ContextCompat.GetColor(Context!, Resource.Color.text_secondary));
                _startMain.SetTextColor(disableColor);
                _startSub.SetTextColor(disableColor);
            }

            // Main areas follow the control's Clickable in both states. With no value set, a tap
            // on the start main area still raises StartsAtTimeClick, or StartsAtDateClick in
            // all-day mode.
            _startMainContainer.Clickable = _endMainContainer.Clickable = clickable;
        }
    }
}
