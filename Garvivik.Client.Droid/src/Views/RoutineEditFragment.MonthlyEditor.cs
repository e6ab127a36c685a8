/*
 * Edits a monthly repeat: an interval in months, an end date, and one of three patterns anchored
 * to the parent view model's Date, namely a day-of-month pattern, a week-and-weekday pattern and a
 * weekday counted from the end of the month. Each created view gets its end-date, pattern and
 * interval rows wired, and follows the parent's SelectedDate. On the parent's first true Prepared,
 * SetupView loads the saved values, builds the pattern display strings for the date and fills
 * every label. Tapping the pattern row opens RepeatSettingsSelectDialog; its result updates
 * _repeatType and asks the parent to refresh its description. GetResult maps _repeatType to a
 * settings object through GetRepeatSettings.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using View = Android.Views.View;

namespace Garvivik.Client.Droid.Views
{
    public partial class RoutineEditFragment
    {
        public class MonthlyEditor
            : ViewModelFragmentBase<MonthlyEditor.Args, EmptyViewModel>, IRoutineEditFragment
        {
            public class Args : FragmentArgs<MonthlyEditor>
            {
                public static Args Create()
                {
                    return new Args();
                }
            }

            TextView? _endDateText;
            EditText? _intervalEdit;
            /// <summary>
            /// Label in the pattern row showing the display string for _repeatType.
            /// </summary>
            TextView? _repeatTypeText;
            /// <summary>
            /// 1-based interval shown in the field; null leaves it empty.
            /// </summary>
            int? _interval;
            UserDate? _repeatEndsOn;
            /// <summary>
            /// Reference date from the parent view model; every pattern string and settings object
            /// is computed from it.
            /// </summary>
            UserDate _date;
            /// <summary>
            /// Selected monthly pattern; set from the parent's data or the dialog result, and read
            /// by GetResult and the descriptions.
            /// </summary>
            RepeatType _repeatType;
            /// <summary>
            /// Display strings in the order MonthlyDay, MonthlyDayOfWeek, MonthlyReverseDayOfWeek,
            /// two or three entries; set only in SetupView's Prepared callback, and
            /// GetRepeatPatternString and the pattern dialog both rely on that having run.
            /// </summary>
            string[]? _patternStrings;

            #region FragmentBase

            protected override int LayoutResource { get; } = Resource.Layout.fragment_routine_edit_monthly;
            protected override bool RequireApplicationStarted => false;

            public string GetTitle(Context context)
            {
                return context.GetString(Resource.String.fragment_title_routine_repeat_settings_monthly);
            }

            #endregion

            #region ParentAnchor

            RoutineEditActivity? Parent
            {
                get { return (RoutineEditActivity?) Activity; }
            }

            RoutineEditActivity RequireParent()
            {
                return Parent ?? throw new InvalidOperationException(this.GetType().FullName + " not attached to a context.");
            }
            #endregion

            #region LayoutTop

            /// <summary>
            /// Same lazy, cached measurement of the end-date row as the other editors; a negative
            /// result is measured again on the next read.
            /// </summary>
            public int DueDateLayoutTop
            {
                get
                {
                    if (_dueDateLayoutTop < 0)
                    {
                        return _dueDateLayoutTop = this.GetDueDateLayoutTop();
                    }

                    return _dueDateLayoutTop;
                }
            }

            int _dueDateLayoutTop = -1;

            #endregion

            /// <summary>
            /// Wires the rows for each new view and registers the handler that receives the pattern
            /// dialog's result.
            /// </summary>
            public MonthlyEditor()
            {
                this.OnViewCreatedAsObservable
                    .SubscribeWeakWithLogging(args =>
                    {
                        if (!this.IsAttached()) return;

                        var dueItem = args.View.FindById<TwoLineListItem>(Resource.Id.fragment_routine_edit_monthly_end);
                        dueItem.Clickable = true;
                        dueItem.IconVisibility = ViewStates.Gone;
                        dueItem.ClickAsViewAction(this, async () =>
                        {
                            if (!this.IsAttached()) return;

                            await this.RequireParent().ExpandBottomSheet();
                        });
                        _endDateText = dueItem.FindById<TextView>(Android.Resource.Id.Text1);

                        var repeatType = args.View.FindById<TwoLineListItem>(Resource.Id.fragment_routine_edit_monthly_type);
                        repeatType.Clickable = true;
                        repeatType.IconVisibility = ViewStates.Gone;
                        repeatType.ClickAsViewAction(this, () =>
                        {
                            // The reverse pattern is offered only when its display string exists,
                            // so the types array and _patternStrings share length and order and
                            // the dialog's selected index addresses both.
                            var repeatTypes = 2 < _patternStrings!.Length
                                ? new[] {RepeatType.MonthlyDay, RepeatType.MonthlyDayOfWeek, RepeatType.MonthlyReverseDayOfWeek}
                                : new[] {RepeatType.MonthlyDay, RepeatType.MonthlyDayOfWeek};
                            // The current type's index preselects an entry; a loaded reverse
                            // pattern forces the third string to be built, so that type is present
                            // in the list it is looked up in.
                            RepeatSettingsSelectDialog.Create(_patternStrings!, _repeatType, repeatTypes)
                                .ShowAsync(this)
                                .Forget();
                        });
                        _repeatTypeText = repeatType.FindById<TextView>(Android.Resource.Id.Text1);

                        var intervalSettingRoot = args.View.FindById<View>(Resource.Id.fragment_routine_edit_monthly_interval_setting);
                        intervalSettingRoot.Clickable = true;
                        intervalSettingRoot.ClickAsViewAction(this, () =>
                        {
                            _intervalEdit!.RequestFocus();
                            var imm = Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
                            imm?.ShowSoftInput(_intervalEdit, ShowFlags.Forced);
                        });
                        _intervalEdit = intervalSettingRoot.FindById<EditText>(Resource.Id.item_routine_interval_edit);
                        _intervalEdit.SetFilters(new IInputFilter[] {new NumberStringsInputFilterMinMax(1, 99)});
                        intervalSettingRoot.FindById<TextView>(Resource.Id.item_routine_interval_unit_text)
                            .Text = this.GetString(Resource.String.fragment_main_item_unit_months);
                        
                        dueItem.Title = this.GetString(Resource.String.fragment_title_routine_repeat_end);
                        repeatType.Title = this.GetString(Resource.String.item_routine_type_text);
                        // Each date the parent publishes replaces _repeatEndsOn and the shown
                        // text.
                        this.RequireParent().SelectedDate
                            .SubscribeWeakWithLogging(x =>
                            {
                                _repeatEndsOn = x;
                                _endDateText!.Text = RoutineEditActivity.GetDueString(x);
                            }).AddTo(ViewCleanable);
                    }).AddTo(LifetimeCleanable);

                // Parameter is the RepeatType array passed to Create, so SelectedIndex maps
                // straight to the chosen type. After the label changes the parent refreshes its
                // description, which reads this editor's state. Canceled results, or ones arriving
                // while detached, change nothing.
                this.RegisterOnViewResult<RepeatSettingsSelectDialog.Result>(result =>
                {
                    if (result.IsCanceled) return;
                    if (!this.IsAttached()) return;

                    _repeatType = result.Parameter[result.SelectedIndex];
                    _repeatTypeText!.Text = this.GetRepeatPatternString(_repeatType);
                    RequireParent().UpdateRoutineDescription();
                });
            }

            #region Initialize

            /// <summary>
            /// Rents a two-element array for the [x, y] that GetLocationOnScreen fills and keeps y;
            /// the using returns the array to the pool.
            /// </summary>
            int GetDueDateLayoutTop()
            {
                var targetView = View.FindById<View>(Resource.Id.fragment_routine_edit_monthly_end);
                using var disposable = ArrayPool.Rent<int>(2, out var targetLocation);
                targetView.GetLocationOnScreen(targetLocation);
                _dueDateLayoutTop = targetLocation[1];

                return targetLocation[1];
            }

            /// <summary>
            /// Builds the display strings for date. The third, from-the-end string is included when
            /// WeekFromLast is 1 or less, or when forceReverseAdd is set. For example, WeekFromLast
            /// 1 gives three entries, the last using the last-weekday format; WeekFromLast 3 gives
            /// two unless forced, and when forced the third string carries the count 3.
            /// </summary>
            string[] GetRepeatPatternStrings(UserDate date, bool forceReverseAdd)
            {
                // Interval 0 because the object is only read for WeekFromLast, which both the
                // inclusion test and the third string use.
                var reverseWeekSettings = new MonthlyReverseDayOfWeekRepeatSettings(repeatInterval: 0, date);

                string GetDayString() => string.Format(this.GetString(Resource.String.fragment_routine_edit_monthly_item_day_of_month), date.Day.ToString());

                string GetDayOfWeekString()
                {
                    // Week comes from the shared settings class, so the count shown matches what
                    // MonthlyDayOfWeekRepeatSettings computes for the date.
                    var normalSettings = new MonthlyDayOfWeekRepeatSettings(repeatInterval: 0, date);
                    return string.Format(this.GetString(Resource.String.fragment_routine_edit_monthly_item_day_of_week),
                        normalSettings.Week.ToString(), date.DayOfWeek.ToShortName());
                }

                string GetMonthlyReverseDayOfWeekString()
                {
                    return reverseWeekSettings.WeekFromLast == 1
                        ? string.Format(this.GetString(Resource.String.fragment_routine_edit_monthly_item_last_day_of_week),
                            date.DayOfWeek.ToShortName())
                        : string.Format(this.GetString(Resource.String.fragment_routine_edit_monthly_item_last_some_day_of_week),
                            reverseWeekSettings.WeekFromLast.ToString(), date.DayOfWeek.ToShortName());
                }

                return 1 < reverseWeekSettings.WeekFromLast && forceReverseAdd == false
                    ? new[] { GetDayString(), GetDayOfWeekString() }
                    : new[] { GetDayString(), GetDayOfWeekString(), GetMonthlyReverseDayOfWeekString() };
                }

            /// <summary>
            /// Index 2 exists only when three strings were built; any type outside the three
            /// monthly ones throws ArgumentException.
            /// </summary>
            string GetRepeatPatternString(RepeatType type)
            {
                return type switch
                    {
                    RepeatType.MonthlyDay => this._patternStrings![0],
                    RepeatType.MonthlyDayOfWeek => this._patternStrings![1],
                    RepeatType.MonthlyReverseDayOfWeek => this._patternStrings![2],
                    _ => throw new ArgumentException("対応していないRepeatTypeです"),
                };
            }

            protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            {
                return EmptyViewModel.Instance;
            }

            protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
            {
            }

            /// <summary>
            /// Any of the three monthly types restores the interval (stored value + 1), end date
            /// and pattern; any other type falls back to MonthlyDay with an empty interval and
            /// keeps the parent's end date. _date comes from the parent view model in both
            /// branches.
            /// </summary>
            void InitializeFromParentData()
            {
                var parentSettings = this.RequireParent().ViewModel.RoutineParameters;

                if (parentSettings?.RepeatType == RepeatType.MonthlyDay
                    || parentSettings?.RepeatType == RepeatType.MonthlyDayOfWeek
                    || parentSettings?.RepeatType == RepeatType.MonthlyReverseDayOfWeek)
                {
                    _interval = parentSettings.Interval + 1;
                    _repeatEndsOn = parentSettings.RepeatEndsOn;
                    _repeatType = parentSettings.RepeatType;
                    _date = this.RequireParent().ViewModel.Date;
                }
                else
                {
                    _interval = null;
                    _repeatEndsOn = parentSettings?.RepeatEndsOn;
                    _repeatType = RepeatType.MonthlyDay;
                    _date = this.RequireParent().ViewModel.Date;
                }
            }

            protected override void SetupView(EmptyViewModel viewModel, View view)
            {
                if (!this.IsAttached()) return;

                var d = new SingleAssignmentDisposable();
                // Runs once, on the first true Prepared while the view exists, then disposes
                // itself through the SingleAssignmentDisposable.
                d.Disposable = this.RequireParent().ViewModel.Prepared
                    .Where(x => x && View != null && this.IsAttached())
                    .SubscribeWeakWithLogging(x =>
                    {
                        this.InitializeFromParentData();
                        // Must come before the pattern label below, which indexes these strings;
                        // forcing the third entry for a loaded reverse pattern keeps index 2 valid
                        // even when WeekFromLast is above 1.
                        _patternStrings = GetRepeatPatternStrings(_date, _repeatType == RepeatType.MonthlyReverseDayOfWeek);
                        _intervalEdit!.Text = _interval?.ToString() ?? "";
                        _endDateText!.Text = RoutineEditActivity.GetDueString(_repeatEndsOn);
                        _repeatTypeText!.Text = this.GetRepeatPatternString(_repeatType);
                        d.Dispose();
                    });

            }

            #endregion

            /// <summary>
            /// The settings object turns _repeatType, the 0-based interval and _date into the
            /// stored type and both repeat parameters.
            /// </summary>
            public RoutineParameters GetResult()
            {
                var settings = GetRepeatSettings(_repeatType, GetInputIntervalNumber(), _date);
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

            /// <summary>
            /// Empty text or no field gives 1 and so 0; "2" gives 1. int.Parse throws on text that
            /// is not an integer.
            /// </summary>
            int GetInputIntervalNumber()
            {
                var s = _intervalEdit?.Text ?? "";
                var num = string.IsNullOrEmpty(s) ? 1 : int.Parse(s);
                return num - 1;
            }

            public string GetRoutineDescription(UserDate? dueDate)
            {
                var settings = GetRepeatSettings(_repeatType, GetInputIntervalNumber(), _date);
                return settings.ToDetailString(dueDate);
            }

            /// <summary>
            /// Static form for callers without a fragment; interval is 0-based, as stored.
            /// </summary>
            public static string GetRoutineDescription(RepeatType type, int interval, UserDate date, UserDate? dueDate)
            {
                return GetRepeatSettings(type, interval, date).ToDetailString(dueDate);
            }

            /// <summary>
            /// Single mapping from the three monthly types to their settings classes, shared by
            /// GetResult and both descriptions; any other type throws ArgumentException.
            /// </summary>
            static IRepeatSettings GetRepeatSettings(RepeatType type, int interval, UserDate date)
            {
                return type switch
                    {
                    RepeatType.MonthlyDay => new MonthlyDayRepeatSettings(interval, date),
                    RepeatType.MonthlyDayOfWeek => new MonthlyDayOfWeekRepeatSettings(interval, date),
                    RepeatType.MonthlyReverseDayOfWeek => new MonthlyReverseDayOfWeekRepeatSettings(interval, date),
                    _ => throw new ArgumentException("対応していないRepeatTypeです"),
                };
            }
        }

        /// <summary>
        /// Single-choice dialog whose parameter is the RepeatType array, handed back with the
        /// result so the handler can turn the chosen index into a type.
        /// </summary>
        public class RepeatSettingsSelectDialog
            : SingleChoiceItemsDialog<RepeatType[]>
        {
            public static RepeatSettingsSelectDialog Create(string[] dispText, RepeatType currentType, RepeatType[] repeatTypes)
            {
                // Read through the application context, so Create needs no fragment or activity.
                var parameter = Android.App.Application.Context.GetString(Resource.String.pattern_parameter_data);
                return Create<RepeatSettingsSelectDialog, Result>(
                    repeatTypes,
                    parameter, 
                    cancelable: true,
                    items: dispText,
                    selectedIndex: Array.IndexOf(repeatTypes, currentType));

            }
            
            /// <summary>
            /// Type that RegisterOnViewResult matches to route this dialog's outcome to
            /// MonthlyEditor.
            /// </summary>
            public class Result
                : AnonymousResult
            {
            }
        }
    }
}
