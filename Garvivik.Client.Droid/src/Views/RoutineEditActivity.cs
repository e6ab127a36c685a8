/*
 * Edits a routine's repeat rule across five pager tabs (none, daily, weekly, monthly, yearly) and
 * a bottom sheet that holds a due-date calendar. Args passes the base date, existing parameters
 * and minimum selectable date to the view model. Once the view model is prepared, SetupView opens
 * the tab that matches the repeat type, and a description line summarizes the rule.
 * ExpandBottomSheet slides the content so the current tab's due-date row meets the container top,
 * then adds the calendar and expands the sheet. A valid date updates _dueDate, the view model and
 * SelectedDate, then hides the sheet; hiding resets the slide. Back or Up first hides an open
 * sheet, otherwise it finishes with the current tab's parameters.
 */
using MessagePack;
using System;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Tabs;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_routine_edit"
        , WindowSoftInputMode = SoftInput.StateAlwaysHidden
        , ScreenOrientation = ScreenOrientation.Portrait)]
    public class RoutineEditActivity : ViewModelActivityBase<RoutineEditActivity.Args, RoutineEditViewModel>
    {
        private RelativeLayout _bottomSheet;
        private BottomSheetBehavior _behavior;
        private TextView _routineDescriptionText;
        private ViewPager _viewPager;
        private Adapter _adapter;
        /// <summary>
        /// Pushes each accepted due date to SelectedDate subscribers, where null means the due date
        /// was cleared.
        /// </summary>
        private readonly Subject<UserDate?> _selectedDate = new Subject<UserDate?>();
        /// <summary>
        /// Tag under which the calendar is placed in the sheet, so RemoveDatePicker can find it
        /// again.
        /// </summary>
        private readonly string _fragmentTag = "RoutineEditActivity.RoutineBottomSheet";
        private LinearLayout _contentContainer;
        /// <summary>
        /// Cached on-screen Y of the content container; 0 means it has not been measured yet.
        /// </summary>
        private int _contentContainerGlobalY;
        /// <summary>
        /// Due date currently shown, seeded from the view model in SetupView and replaced by
        /// ReceiveDate; null means no due date.
        /// </summary>
        private UserDate? _dueDate;
        /// <summary>
        /// Kept so that hiding the sheet can cancel a slide that is still running.
        /// </summary>
        private ViewPropertyAnimator _viewPropertyAnimator;

        protected override int LayoutResource => Resource.Layout.RoutineEditActivity;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        protected override bool RequireApplicationStarted => true;

        public IObservable<UserDate?> SelectedDate => _selectedDate.AsObservable();

        protected override RoutineEditViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new RoutineEditViewModel(lifecycle);
        }

        protected override void InitializeViewModel(RoutineEditViewModel viewModel, Args args)
        {
            // Not awaited; completion is observed through ViewModel.Prepared, which gates the
            // description updates and SetupView.
            viewModel.InitializeAsync(args.Date, args.Parameters, args.MinimumSelectionDate).Forget();
        }

        public RoutineEditActivity()
        {
            // CombineLatest re-emits on each resume once Prepared has a value, and Where drops
            // false, so the description is refreshed on every resume after preparation.
            OnResumeAsObservable
                .CombineLatest(ViewModel.Prepared, (_, prepared) => prepared)
                .Where(x => x)
                .SubscribeWeakWithLogging(_ =>
                {
                    // This path builds the text from the view model's stored values, while
                    // UpdateRoutineDescription builds it from the current tab.
                    _routineDescriptionText.Text = GetRoutineDescription(
                        ViewModel.RoutineParameters,
                        ViewModel.DueDate,
                        ViewModel.Date);
                })
                .AddTo(LifetimeCleanable);
        }

        protected override void OnViewCreated()
        {
            _viewPager = FindViewById<ViewPager>(Resource.Id.view_routine_edit_view_pager);
            // The adapter must be attached before SetupWithViewPager so the tab layout can read
            // the five page titles.
            _adapter = new Adapter(SupportFragmentManager, _viewPager);
            _viewPager.Adapter = _adapter;

            _routineDescriptionText = FindViewById<TextView>(Resource.Id.routine_description);

            var tabLayout = FindViewById<TabLayout>(Resource.Id.view_routine_tablayout);
            tabLayout.SetupWithViewPager(_viewPager);

            _bottomSheet = FindViewById<RelativeLayout>(Resource.Id.routine_bottom_sheet);
            _behavior = BottomSheetBehavior.From(_bottomSheet);
            // The sheet starts hidden and is only opened through ExpandBottomSheet.
            _behavior.State = BottomSheetBehavior.StateHidden;
            _behavior.AddBottomSheetCallback(new RoutineBottomSheetCallback(this));

            _contentContainer = FindViewById<LinearLayout>(Resource.Id.activity_routine_edit_container);

            _viewPager.AddOnPageChangeListener(new PageChangeListener(
                onPageSelected: () =>
                {
                    // Skipped before preparation or while not running, because the description
                    // reads the current fragment and _dueDate.
                    if (ViewModel.Prepared.Value && IsRunning.Value)
                    {
                        UpdateRoutineDescription();
                    }
                },
                onPageScrollStateChanged: () =>
                {
                    // Once a swipe starts settling, an open sheet is hidden; the hidden-state
                    // callback then resets the content slide.
                    if (_behavior != null && _behavior.State != BottomSheetBehavior.StateHidden)
                    {
                        _behavior.State = BottomSheetBehavior.StateHidden;
                    }
                }));
        }

        public async Task ExpandBottomSheet()
        {
            // When a view has focus, the soft keyboard is hidden, a 200 ms delay follows, and work
            // resumes on the main thread before any earlier picker is removed.
            if (CurrentFocus != null)
            {
                var inputMethodManager = GetSystemService(
                    InputMethodService) as InputMethodManager;

                inputMethodManager?.HideSoftInputFromWindow(
                    CurrentFocus.WindowToken, 0);

                await Task.Delay(200);

                await UIDispatcher.OnMainThread();
                RemoveDatePicker();
            }

            // Offset is the container's screen top minus the tab's due-date row top. For example,
            // a top of 300 and a row at 500 give -200, which moves the content up by 200.
            _viewPropertyAnimator = _contentContainer.Animate()
                .TranslationY(GetContentContainerTop() -
                              _adapter
                                  .CurrentFragment()
                                  .DueDateLayoutTop)
                .SetDuration(250)
                .WithEndAction(new Java.Lang.Runnable(() =>
                {
                    // The calendar is added only after the slide ends, and the sheet is expanded
                    // after that.
                    SetUpDatePicker();

                    if (_behavior != null)
                    {
                        _behavior.State = BottomSheetBehavior.StateExpanded;
                    }
                }));

            _viewPropertyAnimator.Start();
        }

        private int GetContentContainerTop()
        {
            // Measured once and cached. A container actually at Y 0 looks unmeasured, so it is
            // measured again on each call.
            if (_contentContainerGlobalY != 0)
            {
                return _contentContainerGlobalY;
            }

            int[] location;
            // Rents a two-int buffer that is returned when the method's scope ends.
            using var _ = ArrayPool.Rent(2, out location);

            _contentContainer.GetLocationOnScreen(location);
            // GetLocationOnScreen fills x then y, so index 1 is the vertical position.
            _contentContainerGlobalY = location[1];

            return _contentContainerGlobalY;
        }

        private void SetUpDatePicker()
        {
            // Seeds the calendar with the current due date and the view model's minimum selectable
            // date.
            var datePickerCalendarFragment = DatePickerCalendarFragment.Args.CreateForRoutineDueDate(
                    _dueDate,
                    ViewModel.MinimumSelectionDate)
                .CreateFragment();

            datePickerCalendarFragment.DateSelected.SubscribeWeakWithLogging(tuple =>
            {
                ReceiveDate(tuple.Item2, tuple.Item1);
            }).AddTo(LifetimeCleanable);

            // The unconfigured action clears the due date, passing null as a Valid selection.
            datePickerCalendarFragment.OnUnconfiguredClickAction = () =>
            {
                ReceiveDate(null, SelectDateValidateResult.Valid);
            };

            var fragmentManagerCurrent = SupportFragmentManager;
            var fragmentTransaction = fragmentManagerCurrent.BeginTransaction();
            // Replace under the fixed tag keeps at most one picker in the sheet container.
            fragmentTransaction.Replace(Resource.Id.routine_bottom_sheet, datePickerCalendarFragment, _fragmentTag);
            fragmentTransaction.Commit();
        }

        protected override void SetupView(RoutineEditViewModel viewModel)
        {
            // Seeds the due date, refreshes the tabs, and jumps without animation to the tab for
            // the saved repeat type.
            _dueDate = viewModel.DueDate;
            _adapter.NotifyDataSetChanged();
            _viewPager.SetCurrentItem(GetFragmentIndexFrom(viewModel.RoutineParameters), false);
        }

        private void OnBottomSheetCloseAction()
        {
            // Cancels any running slide and puts the content back at its resting position.
            _viewPropertyAnimator?.Cancel();
            _contentContainer.TranslationY = 0;
        }

        protected override void PrepareSaveInstanceState()
        {
            // Stores the current tab's parameters in the view model before state is saved.
            var parameter = _adapter.CurrentFragment().GetResult();
            ViewModel.SetIntermediateData(parameter);
        }

        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return false;
        }

        public override void OnBackPressed()
        {
            // An open sheet is closed first, so a second back press is needed to leave the screen.
            if (_behavior?.State == BottomSheetBehavior.StateExpanded)
            {
                _behavior.State = BottomSheetBehavior.StateHidden;
                return;
            }

            Close(_adapter.CurrentFragment().GetResult());
        }

        private void Close(RoutineParameters parameters)
        {
            // Always reports Ok and not canceled, carrying whatever the current tab returns.
            var result = new RoutineEditResult
            {
                RoutineParameters = parameters,
                Result = Android.App.Result.Ok,
                IsCanceled = false
            };

            FinishWithResult(result);
        }

        public void UpdateRoutineDescription()
        {
            _routineDescriptionText.Text = _adapter.CurrentFragment()
                .GetRoutineDescription(_dueDate);
        }

        internal static int GetFragmentIndexFrom(RoutineParameters parameters)
        {
            // Must match the page order in Adapter.GetItem. Null parameters or an unlisted type
            // give 0, the none tab, and the three monthly variants share tab 3.
            return parameters?.RepeatType switch
            {
                RepeatType.Daily => 1,
                RepeatType.Weekly => 2,
                RepeatType.MonthlyDay or RepeatType.MonthlyDayOfWeek or RepeatType.MonthlyReverseDayOfWeek => 3,
                RepeatType.Yearly => 4,
                _ => 0
            };
        }

        public static string GetDueString(UserDate? date)
        {
            if (date.HasValue)
            {
                // A date in a year other than the app clock's current year is prefixed with its
                // year; no date at all returns a fixed placeholder text.
                if (date.Value.Year != GarvivikApplication.Current.Clock.Now().UserDate.Year)
                {
                    return date.Value.Year + "年" + date.Value.ToShortString();
                }

                return date.Value.ToShortString();
            }

            return "なし";
        }

        private string GetRoutineDescription(RoutineParameters routine, UserDate? dueDate, UserDate date)
        {
            // Uses the same grouping as GetFragmentIndexFrom. The weekly case reads
            // RepeatParameter1.Value as DayOfWeeks, so that parameter must be set for weekly
            // routines.
            return routine?.RepeatType switch
            {
                RepeatType.Daily => RoutineEditFragment.DailyEditor.GetRoutineDescription(routine.Interval, dueDate),
                RepeatType.Weekly => RoutineEditFragment.WeeklyEditor.GetRoutineDescription(
                    routine.Interval, (DayOfWeeks) routine.RepeatParameter1.Value, date, dueDate),
                RepeatType.MonthlyDay or RepeatType.MonthlyDayOfWeek or RepeatType.MonthlyReverseDayOfWeek =>
                    RoutineEditFragment.MonthlyEditor.GetRoutineDescription(routine.RepeatType, routine.Interval,
                        date, dueDate),
                RepeatType.Yearly => RoutineEditFragment.YearlyEditor.GetRoutineDescription(date, dueDate),
                _ => RoutineEditFragment.EmptyEditor.GetRoutineDescription(this)
            };
        }

        private void RemoveDatePicker()
        {
            var datePickerFragment = SupportFragmentManager.FindFragmentByTag(_fragmentTag);
            // Nothing to remove when no picker was ever added.
            if (datePickerFragment == null)
            {
                return;
            }

            SupportFragmentManager.BeginTransaction().Remove(datePickerFragment).Commit();
        }

        private void ReceiveDate(UserDate? date, SelectDateValidateResult validateResult)
        {
            switch (validateResult)
            {
                // A valid date is stored, sent to the view model and SelectedDate subscribers, the
                // sheet is hidden, and the description is rebuilt.
                case SelectDateValidateResult.Valid:
                {
                    _dueDate = date;

                    ViewModel.ChangeRepeatEndsOn(date);
                    _selectedDate.OnNext(date);

                    if (_behavior != null)
                    {
                        _behavior.State = BottomSheetBehavior.StateHidden;
                    }

                    UpdateRoutineDescription();

                    return;
                }

                // An out-of-range date only raises a critical notification and leaves the sheet
                // open; any other result is ignored.
                case SelectDateValidateResult.OutOfSelectableRange:
                {
                    GarvivikApplication.Current.GarvivikNotification
                        .PushCritical(Resources.GetString(Resource.String.dialog_routine_end_date_selection_vertical));
                    return;
                }
            }
        }

        public class Args : ActivityArgs<RoutineEditActivity>
        {
            [Key(0)]
            public UserDate Date { get; set; }

            [Key(1)]
            public RoutineParameters Parameters { get; set; }

            [Key(2)]
            public UserDate MinimumSelectionDate { get; set; }

            /// <summary>
            /// Factory that copies the two dates and the parameters into a new Args instance.
            /// </summary>
            public static Args Create(in UserDate date, RoutineParameters parameters, in UserDate minimumSelectionDate) =>
                new Args
                {
                    Date = date,
                    Parameters = parameters,
                    MinimumSelectionDate = minimumSelectionDate
                };
        }

        /// <summary>
        /// Five fixed pages whose positions are the indexes used by GetFragmentIndexFrom.
        /// </summary>
        private class Adapter : FragmentStatelessPagerAdapter
        {
            private readonly ViewPager _viewPager;

            public override int ItemCount => 5;

            public Adapter(AndroidX.Fragment.App.FragmentManager fm, ViewPager viewPager) : base(fm)
            {
                _viewPager = viewPager;
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                // Each title comes from the page fragment itself, so building a title instantiates
                // that fragment.
                return new Java.Lang.String(((IRoutineEditFragment) InstantiateItem(_viewPager, position))
                    .GetTitle(_viewPager.Context));
            }

            public IRoutineEditFragment CurrentFragment()
            {
                // Every page fragment must implement IRoutineEditFragment for this cast and for
                // the title cast to succeed.
                return (IRoutineEditFragment) InstantiateItem(
                    _viewPager,
                    _viewPager.CurrentItem
                );
            }

            protected override AndroidX.Fragment.App.Fragment GetItem(int position)
            {
                return position switch
                {
                    0 => RoutineEditFragment.EmptyEditor.Args.Create().CreateFragment(),
                    1 => RoutineEditFragment.DailyEditor.Args.Create().CreateFragment(),
                    2 => RoutineEditFragment.WeeklyEditor.Args.Create().CreateFragment(),
                    3 => RoutineEditFragment.MonthlyEditor.Args.Create().CreateFragment(),
                    4 => RoutineEditFragment.YearlyEditor.Args.Create().CreateFragment(),
                    _ => throw new ArgumentException("想定外のPositionです"),
                };
            }
        }

        [MessagePackObject]
        public class RoutineEditResult : ViewResult
        {
            [Key(0)]
            public bool IsCanceled { get; set; }

            [Key(1)]
            public RoutineParameters RoutineParameters { get; set; }
        }

        public class RoutineBottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
        {
            private readonly RoutineEditActivity _activity;

            public RoutineBottomSheetCallback(RoutineEditActivity activity)
            {
                _activity = activity;
            }

            public override void OnSlide(View bottomSheet, float newState)
            {
            }

            public override void OnStateChanged(View p0, int p1)
            {
                // Only the hidden state is handled; it resets the content slide through the
                // activity.
                if (p1 == BottomSheetBehavior.StateHidden)
                {
                    _activity.OnBottomSheetCloseAction();
                }
            }
        }

        private class PageChangeListener : Java.Lang.Object, ViewPager.IOnPageChangeListener
        {
            private readonly Action _onPageSelected;
            private readonly Action _onPageScrollStateChanged;

            public PageChangeListener(Action onPageSelected, Action onPageScrollStateChanged)
            {
                _onPageSelected = onPageSelected;
                _onPageScrollStateChanged = onPageScrollStateChanged;
            }

            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

            public void OnPageScrollStateChanged(int state)
            {
                // Only the settling state triggers the callback; dragging and idle are ignored.
                if (state == ViewPager.ScrollStateSettling)
                {
                    _onPageScrollStateChanged();
                }
            }

            /// <summary>
            /// Fires for every selected position, whatever the index.
            /// </summary>
            public void OnPageSelected(int position) => _onPageSelected();
        }
    }
}
