/*
 * Shows a start time and an end time separated by an arrow, or one value when the range collapses,
 * and reports taps on either side through two observables. Update picks one of four display states
 * from which of the two times is set and from the all-day flag. Its local helper shows or hides
 * the arrow and the end side together. The all-day flag stored by Update is shared with the click
 * handlers, which drop taps while it is set; before the first Update it is false, so taps pass
 * through.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using Garvivik.Shared.Media;
using Garvivik.Shared;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Color = Android.Graphics.Color;

namespace Garvivik.Client.Droid.Views.Controls
{
    [Register("jp/co/garvivik/views/controls/RangedTime")]
    public class RangedTime : TableLayout
    {
        /// <summary>
        /// Emits once for each tap on the start container while not in all-day mode. A plain
        /// Subject does not replay, so subscribers only see taps made after they subscribe.
        /// </summary>
        public IObservable<Unit> StartTimeClicked => _startTimeClicked;
        public IObservable<Unit> EndTimeClicked => _endTimeClicked;

        public RangedTime(Context context) : this(context, null) { }

        /// <summary>
        /// The layout is inflated and attached to this view first, so the lookups that follow can
        /// find the inflated children.
        /// </summary>
        public RangedTime(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.RangedTimeView, this, true);
            _startMain = this.FindById<TextView>(Resource.Id.startMain);
            _startMainContainer = this.FindById<View>(Resource.Id.startMainContainer);
            _endMain = this.FindById<TextView>(Resource.Id.endMain);
            _endMainContainer = this.FindById<View>(Resource.Id.endMainContainer);
            _arrow = this.FindById<ImageView>(Resource.Id.arrow);

            _startMainContainer.Click += (_, __) =>
            {
                // The all-day display has no time to edit, so the tap is dropped.
                if (_isAllday)
                    return;

                _startTimeClicked.OnNext(Unit.Default);
            };

            _endMainContainer.Click += (_, __) =>
            {
                if (_isAllday)
                    return;

                _endTimeClicked.OnNext(Unit.Default);
            };
        }

        /// <summary>
        /// Start set gives the all-day label, a single time or a full range; only end set shows the
        /// end time alone in the start slot; neither set shows an unset placeholder. Example: start
        /// 10:00, end null and hideEndsOnSameValue true makes the end 10:00, which equals the
        /// start, so only 10:00 is shown.
        /// </summary>
        public void Update(UserTime? startsAt, UserTime? endsAt, bool isAllday, bool hideEndsOnSameValue)
        {
            // Stored before any branch so that the click handlers see the new mode even when a
            // branch returns early.
            _isAllday = isAllday;

            if (startsAt.HasValue)
            {
                if (isAllday)
                {
                    SetEndTimeVisibility(false);

                    _startMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                    _startMain.Text = Context.GetString(Resource.String.smart_allday);

                    _startMain.SetTextAppearance(Resource.Style.garvivik_FontSystemLargeBold);

                    return;
                }

                _startMain.Text = startsAt.Value.ToTimeString();
                // A missing end falls back to the start, so a lone start time is treated as a
                // zero-length range.
                var endsAtValue = endsAt ?? startsAt.Value;
                _endMain.Text = endsAtValue.ToTimeString();

                if (hideEndsOnSameValue && startsAt.Value == endsAtValue)
                {
                    SetEndTimeVisibility(false);
                }
                else
                {
                    SetEndTimeVisibility(true);

                    _startMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                    _endMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                }

                // Both texts get the extra-large style whether or not the end side is shown.
                _startMain.SetTextAppearance(Resource.Style.garvivik_FontSystemExtraLargeBold);
                _endMain.SetTextAppearance(Resource.Style.garvivik_FontSystemExtraLargeBold);
            }
            else if (endsAt.HasValue)
            {
                // Only an end time is set: it is drawn in the start slot and the end side is
                // hidden.
                _startMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                SetEndTimeVisibility(false);

                if (isAllday)
                {
                    _startMain.Text = Context.GetString(Resource.String.smart_allday);

                    _startMain.SetTextAppearance(Resource.Style.garvivik_FontSystemLargeBold);
                    _startMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                }
                else
                {
                    var endsAtValue = endsAt.Value;
                    _startMain.Text = endsAtValue.ToTimeString();

                    _startMain.SetTextAppearance(Resource.Style.garvivik_FontSystemExtraLargeBold);
                    _startMain.SetTextColor(KnownColors.Black.ToAndroidColor());
                }
            }
            else
            {
                // Neither time is set: the start slot shows a placeholder in the empty-item colour
                // from resources.
                var itemEmptyColor = new Color(ContextCompat.GetColor(Context, Resource.Color.IndexEmpty));
                _startMain.SetTextColor(itemEmptyColor);
                _startMain.Text = Context.GetString(Resource.String.text_unset);

                SetEndTimeVisibility(false);

                _startMain.SetTextAppearance(Resource.Style.garvivik_FontSystemLargeBold);
            }

            // Shared by every branch. Hiding uses Invisible rather than Gone, so the arrow and end
            // side keep their layout space.
            void SetEndTimeVisibility(bool visible)
            {
                if (visible)
                {
                    _arrow.Visibility = ViewStates.Visible;
                    _endMainContainer.Visibility = ViewStates.Visible;

                    // While a range is shown, the start container is clickable and the start text
                    // gets the theme's borderless selectable background, resolved through the
                    // theme attribute.
                    _startMainContainer.Clickable = true;
                    var outValue = new TypedValue();
                    Context.Theme.ResolveAttribute(Android.Resource.Attribute.SelectableItemBackgroundBorderless, outValue, true);

                    var resId = outValue.ResourceId;
                    _startMain.SetBackgroundResource(resId);
                }
                else
                {
                    _arrow.Visibility = ViewStates.Invisible;
                    _endMainContainer.Visibility = ViewStates.Invisible;

                    // While collapsed, the container and the start text are not clickable and the
                    // touch-feedback background is cleared.
                    _startMainContainer.Clickable = false;
                    _startMain.Clickable = false;
                    _startMain.Background = null;
                }
            }
        }

        private readonly Subject<Unit> _startTimeClicked = new Subject<Unit>();
        private readonly Subject<Unit> _endTimeClicked = new Subject<Unit>();
        private readonly TextView _startMain;
        private readonly View _startMainContainer;
        private readonly TextView _endMain;
        private readonly View _endMainContainer;
        private readonly ImageView _arrow;
        /// <summary>
        /// Written by Update and read by both click handlers.
        /// </summary>
        private bool _isAllday;
    }
}
