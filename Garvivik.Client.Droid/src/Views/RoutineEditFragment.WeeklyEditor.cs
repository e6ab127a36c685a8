/*
 * Lets the user edit a weekly repeat, meaning an interval in weeks, a set of weekdays and an end
 * date, and turns these into RoutineParameters for the parent activity. The constructor wires the
 * controls once the view is created. SetupView waits for the parent view model's Prepared signal,
 * loads the stored settings through InitializeFromParentData, and then fills the fields and
 * redraws all seven day buttons. Each day click toggles a bit in _checkDays and asks the parent to
 * refresh. GetResult and GetRoutineDescription both rebuild a WeeklyRepeatSettings from the
 * interval text and _checkDays. The end date is not edited here; it arrives through the parent's
 * SelectedDate stream.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using AndroidX.AppCompat.App;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using Garvivik.Shared.Media;

namespace Garvivik.Client.Droid.Views
{
    public partial class RoutineEditFragment
    {
        /// <summary>
        /// Editor for weekly repeats on a set of weekdays, shown in the order set by the user's
        /// first-day-of-week preference.
        /// </summary>
        public class WeeklyEditor
            : ViewModelFragmentBase<WeeklyEditor.Args, EmptyViewModel>, IRoutineEditFragment
        {
            public class Args : FragmentArgs<WeeklyEditor>
            {
                /// <summary>
                /// The editor takes no arguments, so Create returns an empty instance.
                /// </summary>
                public static Args Create()
                {
                    return new Args();
                }
            }

            /// <summary>
            /// Text line of the end-date list item; it is written both from the stored settings and
            /// from each SelectedDate value.
            /// </summary>
            TextView? _endDateText;
            /// <summary>
            /// Holds the interval exactly as typed; GetInputIntervalNumber reads it back and
            /// converts it.
            /// </summary>
            EditText? _intervalEdit;
            /// <summary>
            /// The seven day buttons in layout order, Sunday to Saturday; each is relabelled
            /// through _dayOfWeeks, so its position maps to _dayOfWeeks[i] rather than to the
            /// weekday named by its id.
            /// </summary>
            TextView[]? _dayOfWeekTextViews;

            /// <summary>
            /// The number shown to the user, which is the stored interval + 1, or null so the field
            /// starts empty when the stored type is not weekly.
            /// </summary>
            int? _interval;
            /// <summary>
            /// Replaced by each value from the parent's SelectedDate and copied unchanged into
            /// GetResult.
            /// </summary>
            UserDate? _repeatEndsOn;
            /// <summary>
            /// Bit flags of the selected weekdays; the click handler keeps at least one bit set.
            /// </summary>
            DayOfWeeks _checkDays;
            /// <summary>
            /// Weekdays starting from the preferred first day; for example, a Monday start gives
            /// Mon..Sun.
            /// </summary>
            DayOfWeek[]? _dayOfWeeks;
            /// <summary>
            /// Background drawables for unselected and selected day buttons; DecorateDayOfWeeks
            /// picks one of them and then tints it.
            /// </summary>
            Drawable? _notHitDrawable;
            Drawable? _hitDrawable;

            #region FragmentBase

            protected override int LayoutResource { get; } = Resource.Layout.fragment_routine_edit_weekly;
            protected override bool RequireApplicationStarted => false;

            public string GetTitle(Context context)
            {
                return context.GetString(Resource.String.fragment_title_routine_repeat_settings_weekly);
            }

            #endregion

            #region ParentAnchor

            /// <summary>
            /// Null while detached; the explicit cast throws if the hosting activity is of another
            /// type.
            /// </summary>
            RoutineEditActivity? Parent
            {
                get { return (RoutineEditActivity?) Activity; }
            }

            /// <summary>
            /// Throws InvalidOperationException when detached, which is why the handlers check
            /// IsAttached before calling it.
            /// </summary>
            RoutineEditActivity RequireParent()
            {
                return Parent ?? throw new InvalidOperationException(this.GetType().FullName + " not attached to a context.");
            }

            #endregion

            #region LayoutTop

            /// <summary>
            /// Screen y of the end-date item, measured on first read and then cached; -1 means not
            /// measured yet, so any later layout change is not picked up.
            /// </summary>
            public int DueDateLayoutTop
            {
                get
                {
                    if (_dueDateLayoutTop < 0)
                    {
                        return _dueDateLayoutTop = GetDueDateLayoutTop();
                    }

                    return _dueDateLayoutTop;
                }
            }

            int _dueDateLayoutTop = -1;

            #endregion

            /// <summary>
            /// The view-created handler lives as long as the fragment (LifetimeCleanable), while
            /// the SelectedDate subscription inside it is tied to ViewCleanable, so it ends with
            /// each view.
            /// </summary>
            public WeeklyEditor()
            {
                this.OnViewCreatedAsObservable
                    .SubscribeWeakWithLogging(args =>
                    {
                        // Returns early when detached, because RequireParent below would throw.
                        if (!this.IsAttached()) return;

                        var dueItem = args.View.FindById<TwoLineListItem>(Resource.Id.fragment_routine_edit_weekly_end);
                        dueItem.Clickable = true;
                        dueItem.IconVisibility = ViewStates.Gone;
                        // Opens the parent's bottom sheet; the chosen end date comes back through
                        // the SelectedDate subscription below.
                        dueItem.ClickAsViewAction(this, async () =>
                        {
                            if (!this.IsAttached()) return;

                            await this.RequireParent().ExpandBottomSheet();
                        });
                        dueItem.Title = this.GetString(Resource.String.fragment_title_routine_repeat_end);
                        _endDateText = dueItem.FindById<TextView>(Android.Resource.Id.Text1);

                        var intervalSettingRoot = args.View.FindById<View>(Resource.Id.fragment_routine_edit_weekly_interval_setting);
                        intervalSettingRoot.Clickable = true;
                        // Tapping anywhere on the interval row focuses the edit box and forces the
                        // soft keyboard open.
                        intervalSettingRoot.ClickAsViewAction(this, () =>
                        {
                            _intervalEdit!.RequestFocus();
                            var imm = Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
                            imm?.ShowSoftInput(_intervalEdit, ShowFlags.Forced);
                        });
                        _intervalEdit = intervalSettingRoot.FindById<EditText>(Resource.Id.item_routine_interval_edit);
                        // Limits typed values to 1..99, which become stored intervals 0..98.
                        _intervalEdit.SetFilters(new IInputFilter[] {new NumberStringsInputFilterMinMax(min: 1, max: 99)});
                        intervalSettingRoot.FindById<TextView>(Resource.Id.item_routine_interval_unit_text)
                            .Text = this.GetString(Resource.String.fragment_main_item_unit_weeks);
                        
                        this.RequireParent().SelectedDate
                            .SubscribeWeakWithLogging(x =>
                            {
                                _repeatEndsOn = x;
                                _endDateText!.Text = RoutineEditActivity.GetDueString(x);
                            }).AddTo(ViewCleanable);
                        
                        _notHitDrawable = Context.GetDrawableOrTransparent(Resource.Drawable.marker_date_holiday_and_weekend);
                        _hitDrawable = Context.GetDrawableOrTransparent(Resource.Drawable.marker_date_saturday_and_holiday);

                        // Buttons are collected in layout order, Sunday to Saturday, and index i
                        // is later matched to _dayOfWeeks[i].
                        _dayOfWeekTextViews = new[]
                        {
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_sunday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_monday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_tuesday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_wednesday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_thursday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_friday),
                            View.FindById<TextView>(Resource.Id.fragment_routine_edit_weekly_saturday),
                        };
                        for (var i = 0; i < 7; i++)
                        {
                            var view = _dayOfWeekTextViews[i];
                            // Copies the loop variable so each handler uses its own index.
                            var idx = i;
                            view.Click += (s, e) =>
                            {
                                if (!this.IsAttached()) return;

                                // Resolves the weekday currently shown at this position rather
                                // than the one named by the button id; with a Monday start, for
                                // example, index 0 is Monday.
                                var current = _dayOfWeeks![idx].ToDayOfWeeks();
                                // XOR toggles this weekday. When the result is empty, the click is
                                // ignored, so the last selected day cannot be turned off.
                                var checkDays = _checkDays ^ current;
                                if (checkDays == default) return;

                                _checkDays = checkDays;
                                // Only the clicked button is redrawn, after _checkDays is updated,
                                // because DecorateDayOfWeeks reads it.
                                DecorateDayOfWeeks((TextView) s, current);

                                // Lets the parent rebuild its routine description from the new
                                // selection.
                                RequireParent().UpdateRoutineDescription();
                            };
                        }
                    }).AddTo(LifetimeCleanable);
            }

            #region Initialize

            /// <summary>
            /// Fills a pooled two-element array with the on-screen x and y; index 1 is the top. The
            /// array goes back to the pool when the disposable is released at the end of the
            /// method.
            /// </summary>
            int GetDueDateLayoutTop()
            {
                var targetView = View.FindById<View>(Resource.Id.fragment_routine_edit_weekly_end);
                using var disposable = ArrayPool.Rent<int>(2, out var targetLocation);
                targetView.GetLocationOnScreen(targetLocation);
                _dueDateLayoutTop = targetLocation[1];
                return targetLocation[1];
            }

            /// <summary>
            /// Uses the shared empty view model; all editor state lives in fields and in the
            /// parent's view model.
            /// </summary>
            protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            {
                return EmptyViewModel.Instance;
            }

            protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
            {
            }

            /// <summary>
            /// Loads the interval, end date and weekday flags from the parent's stored parameters.
            /// For a non-weekly type the field starts empty, the end date is still carried over,
            /// and the selection falls back to the task date's weekday.
            /// </summary>
            void InitializeFromParentData()
            {
                var parentSettings = RequireParent().ViewModel.RoutineParameters;
                var date = RequireParent().ViewModel.Date;
                // The first day of the week comes from user preferences and sets the button order.
                var headDayOfWeek = GarvivikApplication.Current!.UserContext.UserPreference.HeadDayOfWeek.Value;
                if (parentSettings?.RepeatType == RepeatType.Weekly)
                {
                    // The stored interval is zero-based, so a stored 0 is shown as 1.
                    _interval = parentSettings.Interval + 1;
                    _repeatEndsOn = parentSettings.RepeatEndsOn;
                    // A stored weekly setting keeps its weekday flags in RepeatParameter1, and
                    // this code expects it to be non-null.
                    SetCheckDayAndDayOfWeeks((DayOfWeeks)parentSettings.RepeatParameter1!.Value, date.DayOfWeek, headDayOfWeek);
                }
                else
                {
                    _interval = null;
                    _repeatEndsOn = parentSettings?.RepeatEndsOn;
                    SetCheckDayAndDayOfWeeks(default, date.DayOfWeek, headDayOfWeek);
                }
            }

            /// <summary>
            /// headDay arrives as a DayOfWeeks flag and is turned into a single DayOfWeek to give
            /// the starting index of the rotation.
            /// </summary>
            void SetCheckDayAndDayOfWeeks(DayOfWeeks repeatParameter1, DayOfWeek initialDayOfWeek, DayOfWeeks headDay)
            {
                // An empty set falls back to the weekday of the task date, so at least one day is
                // always selected.
                _checkDays = repeatParameter1 == default
                    ? initialDayOfWeek.ToDayOfWeeks()
                    : repeatParameter1;

                // Counts up seven days from the first day and wraps with % 7; for example, a
                // Wednesday start (3) gives 3,4,5,6,0,1,2.
                _dayOfWeeks = Enumerable.Range((int)headDay.ToDayOfWeek(), 7).Select(x => (DayOfWeek)(x % 7)).ToArray();
            }

            /// <summary>
            /// Only the first true Prepared value seen while the view exists is handled; after it
            /// the subscription disposes itself, so later signals cannot reload the fields over the
            /// user's edits.
            /// </summary>
            protected override void SetupView(EmptyViewModel viewModel, View view)
            {
                if (!this.IsAttached()) return;

                // SingleAssignmentDisposable lets the callback dispose the subscription even if it
                // fires during Subscribe, before Disposable is assigned; in that case the later
                // assignment disposes it at once.
                var d = new SingleAssignmentDisposable();
                d.Disposable = RequireParent().ViewModel.Prepared
                    .Where(x => x && View != null && this.IsAttached())
                    .SubscribeWeakWithLogging(x =>
                    {
                        this.InitializeFromParentData();
                        _intervalEdit!.Text = this._interval?.ToString() ?? "";
                        _endDateText!.Text = RoutineEditActivity.GetDueString(_repeatEndsOn);
                        // Every button is relabelled and coloured from _dayOfWeeks, so this has to
                        // run after SetCheckDayAndDayOfWeeks.
                        for (var i = 0; i < 7; i++)
                        {
                            var textView = _dayOfWeekTextViews![i];
                            var current = _dayOfWeeks![i].ToDayOfWeeks();
                            DecorateDayOfWeeks(textView, current);
                        }

                        d.Dispose();
                    });
                
            }

            /// <summary>
            /// Sets the label, text colour, background drawable and tint of one button, based on
            /// whether dow is in _checkDays. Selected days use the current theme's control colours
            /// and unselected days use fixed colours.
            /// </summary>
            void DecorateDayOfWeeks(TextView view, DayOfWeeks dow)
            {
                // A day counts as selected when its flag overlaps _checkDays.
                var isCheckDay = 0 < (int)(dow & _checkDays);
                var textColorLight = isCheckDay
                    ? GarvivikApplication.Current!.Theme.Current.ControlColor.Foreground.ToAndroidColor()
                    : KnownColors.LightBlack.ToAndroidColor();
                var textBackgroundColor = isCheckDay
                    ? GarvivikApplication.Current!.Theme.Current.ControlColor.Background
                    : KnownColors.DarkGray;

                // The label comes from the weekday passed in, not from the button, which is how
                // buttons laid out Sunday to Saturday show the rotated order.
                view.Text = dow.ToDayOfWeek().ToShortName();
                view.SetTextColor(textColorLight);
                view.Background = isCheckDay ? _hitDrawable : _notHitDrawable;
                view.BackgroundTintList = textBackgroundColor.ToColorStateList();
            }

            #endregion

            /// <summary>
            /// The result is always enabled. RepeatType, interval and both parameters come from
            /// WeeklyRepeatSettings, with the end date added unchanged.
            /// </summary>
            public RoutineParameters GetResult()
            {
                var settings =
                    new WeeklyRepeatSettings(GetInputIntervalNumber(), _checkDays);
                return new RoutineParameters
                {
                    IsEnabled = true,
                    RepeatType = settings.RepeatType,
                    Interval = settings.RepeatInterval,
                    RepeatParameter1 = settings.RepeatParameter1,
                    RepeatParameter2 = settings.RepeatParameter2,
                    RepeatEndsOn = _repeatEndsOn
                };
            }

            int GetInputIntervalNumber()
            {
                // Returns the stored zero-based interval; for example, "2" gives 1.
                var s = _intervalEdit?.Text ?? "";
                
                // 入力無しは 1
                var num = string.IsNullOrEmpty(s) ? 1 : int.Parse(s);

                // Subtracting 1 gives the zero-based form used by RoutineParameters.Interval; for
                // example, a typed 99 becomes 98.
                return num - 1;
            }

            /// <summary>
            /// Builds the description from the current interval text and selected days, in the same
            /// way as GetResult.
            /// </summary>
            public string GetRoutineDescription(UserDate? dueDate)
            {
                return new WeeklyRepeatSettings(GetInputIntervalNumber(), _checkDays)
                    .ToDetailString(dueDate);
            }

            /// <summary>
            /// An empty checkDays falls back to the weekday of the date, as
            /// SetCheckDayAndDayOfWeeks does, so the description never shows a set with no days.
            /// </summary>
            public static string GetRoutineDescription(int interval, DayOfWeeks checkDays, UserDate date, UserDate? dueDate)
            {
                // interval is expected to be zero-based already, the same form that
                // GetInputIntervalNumber returns.
                var days = checkDays == default
                    ? date.DayOfWeek.ToDayOfWeeks()
                    : checkDays;
                return new WeeklyRepeatSettings(interval, days).ToDetailString(dueDate);
            }
        }
    }
}
