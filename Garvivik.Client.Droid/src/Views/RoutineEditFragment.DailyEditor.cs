/*
 * Edits a daily repeat: the user types how many days apart the routine repeats and picks an end
 * date through the parent RoutineEditActivity's bottom sheet. The constructor's subscription runs
 * for each created view, wires the end-date row and the interval field, and follows the parent's
 * SelectedDate stream into _repeatEndsOn. SetupView waits for the parent view model's Prepared to
 * turn true, copies the parent's saved parameters in once, then stops listening. GetResult and
 * GetRoutineDescription read the field and _repeatEndsOn at call time, where the number shown is
 * one more than the stored Interval.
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
        /// <summary>
        /// Keeps its edit state in its own fields and widgets rather than in a view model:
        /// CreateViewModel returns the shared EmptyViewModel.Instance and InitializeViewModel does
        /// nothing, while the starting values come from the parent RoutineEditActivity's view
        /// model.
        /// </summary>
        public class DailyEditor
            : ViewModelFragmentBase<DailyEditor.Args, EmptyViewModel>, IRoutineEditFragment
        {
            public class Args : FragmentArgs<DailyEditor>
            {
                public static Args Create()
                {
                    return new Args();
                }
            }

            /// <summary>
            /// Text view inside the end-date row; assigned when the view is created and rewritten
            /// by both the SelectedDate subscription and SetupView's one-time fill.
            /// </summary>
            TextView? _endDateText;
            EditText? _intervalEdit;
            /// <summary>
            /// Interval as shown to the user, one more than the stored Interval; null leaves the
            /// field empty.
            /// </summary>
            int? _interval;
            /// <summary>
            /// End date that GetResult returns; whichever of InitializeFromParentData and a
            /// SelectedDate emission writes last wins.
            /// </summary>
            UserDate? _repeatEndsOn;

            #region FragmentBase

            protected override int LayoutResource { get; } = Resource.Layout.fragment_routine_edit_daily;
            protected override bool RequireApplicationStarted => false;

            public string GetTitle(Context context)
            {
                return context.GetString(Resource.String.fragment_title_routine_repeat_settings_daily);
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
            /// Screen Y of the end-date row, measured on first read and cached in
            /// _dueDateLayoutTop; a negative measurement counts as unmeasured and is taken again on
            /// the next read.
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

            /// <summary>
            /// -1 marks the position as not yet measured.
            /// </summary>
            int _dueDateLayoutTop = -1;

            #endregion

            /// <summary>
            /// The outer subscription lives as long as the fragment and runs for each new view,
            /// rebinding the widgets; the inner SelectedDate subscription is tied to ViewCleanable,
            /// so each view gets its own and it ends with that view.
            /// </summary>
            public DailyEditor()
            {
                this.OnViewCreatedAsObservable
                    .SubscribeWeakWithLogging(args =>
                    {
                        // RequireParent below throws when detached, so a view created while
                        // detached is left unwired.
                        if (!this.IsAttached()) return;

                        var listItem = args.View.FindById<TwoLineListItem>(Resource.Id.fragment_routine_edit_daily_end);
                        listItem.Clickable = true;
                        listItem.IconVisibility = ViewStates.Gone;
                        listItem.ClickAsViewAction(this, async () =>
                        {
                            // The click can arrive after the fragment is detached; checking first
                            // keeps RequireParent from throwing.
                            if (!this.IsAttached()) return;

                            await this.RequireParent().ExpandBottomSheet();
                        });
                        listItem.Title = this.GetString(Resource.String.fragment_title_routine_repeat_end);
                        _endDateText = listItem.FindById<TextView>(Android.Resource.Id.Text1);

                        var intervalSettingRoot = args.View.FindById<View>(Resource.Id.fragment_routine_edit_daily_interval_setting);
                        intervalSettingRoot.Clickable = true;
                        // Tapping anywhere in the interval row focuses the text field and forces
                        // the soft keyboard open; _intervalEdit is assigned further down in this
                        // same callback.
                        intervalSettingRoot.ClickAsViewAction(this, () =>
                        {
                            _intervalEdit!.RequestFocus();
                            var imm = Context?.GetSystemService(Context.InputMethodService) as InputMethodManager;
                            imm?.ShowSoftInput(_intervalEdit, ShowFlags.Forced);
                        });
                        _intervalEdit = intervalSettingRoot.FindById<EditText>(Resource.Id.item_routine_interval_edit);
                        // The filter is given the bounds 1 and 99; GetInputIntervalNumber later
                        // parses whatever text the field holds.
                        _intervalEdit.SetFilters(new IInputFilter[] {new NumberStringsInputFilterMinMax(1, 99)});
                        intervalSettingRoot.FindById<TextView>(Resource.Id.item_routine_interval_unit_text)
                            .Text = this.GetString(Resource.String.fragment_main_item_unit_days);

                        // Each date the parent publishes replaces _repeatEndsOn and the shown
                        // text, overriding what InitializeFromParentData loaded.
                        this.RequireParent().SelectedDate
                            .SubscribeWeakWithLogging(x =>
                            {
                                _repeatEndsOn = x;
                                _endDateText!.Text = RoutineEditActivity.GetDueString(x);
                            }).AddTo(ViewCleanable);
                    }).AddTo(LifetimeCleanable);
            }

            #region Initialize

            /// <summary>
            /// GetLocationOnScreen fills a two-element [x, y] array, so a pooled array is rented
            /// and index 1 is kept; the using returns it to the pool. The view should be laid out
            /// first, or the position is not final.
            /// </summary>
            int GetDueDateLayoutTop()
            {
                var targetView = View.FindById<View>(Resource.Id.fragment_routine_edit_daily_end);
                using var disposable = ArrayPool.Rent<int>(2, out var targetLocation);
                targetView.GetLocationOnScreen(targetLocation);
                _dueDateLayoutTop = targetLocation[1];
                return targetLocation[1];
            }

            protected override EmptyViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            {
                return EmptyViewModel.Instance;
            }

            protected override void InitializeViewModel(EmptyViewModel viewModel, Args args)
            {
            }

            /// <summary>
            /// Restores saved values only when the parent's routine is already daily: stored
            /// Interval 0 shows as 1, stored 2 as 3. For any other type the field stays empty but
            /// the end date is still carried over; with no parent parameters both become null.
            /// </summary>
            void InitializeFromParentData()
            {
                var parentSettings = this.RequireParent().ViewModel.RoutineParameters;

                if (parentSettings?.RepeatType == RepeatType.Daily)
                {
                    _interval = parentSettings.Interval + 1;
                    _repeatEndsOn = parentSettings.RepeatEndsOn;
                }
                else
                {
                    _interval = null;
                    _repeatEndsOn = parentSettings?.RepeatEndsOn;
                }
            }

            protected override void SetupView(EmptyViewModel viewModel, View view)
            {
                if (!this.IsAttached()) return;

                // SingleAssignmentDisposable lets the callback dispose its own subscription, so
                // the parent's data is copied in once, on the first true Prepared while the view
                // exists.
                var d = new SingleAssignmentDisposable();
                d.Disposable = this.RequireParent().ViewModel.Prepared
                    .Where(x => x && View != null && this.IsAttached())
                    .SubscribeWeakWithLogging(x =>
                    {
                        this.InitializeFromParentData();
                        // An empty field is later read as 1 day by GetInputIntervalNumber.
                        _intervalEdit!.Text = this._interval?.ToString() ?? "";
                        _endDateText!.Text = RoutineEditActivity.GetDueString(_repeatEndsOn);
                        d.Dispose();
                    });
                
            }

            #endregion

            /// <summary>
            /// Builds the parameters through DailyRepeatSettings, so RepeatType and both repeat
            /// parameters come from the shared logic; the end date is whatever _repeatEndsOn holds
            /// at call time.
            /// </summary>
            public RoutineParameters GetResult()
            {
                var settings = new DailyRepeatSettings(GetInputIntervalNumber());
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
            /// Converts the 1-based number in the field to the 0-based stored interval: empty text
            /// or no field gives 1 and so 0, "3" gives 2. int.Parse throws on text that is not an
            /// integer.
            /// </summary>
            int GetInputIntervalNumber()
            {
                var s = _intervalEdit?.Text ?? "";
                var num = string.IsNullOrEmpty(s) ? 1 : int.Parse(s);
                return num - 1;
            }

            public string GetRoutineDescription(UserDate? dueDate)
            {
                return new DailyRepeatSettings(GetInputIntervalNumber())
                    .ToDetailString(dueDate);
            }

            /// <summary>
            /// Static form for callers without a fragment; interval here is already 0-based, as
            /// stored.
            /// </summary>
            public static string GetRoutineDescription(int interval, UserDate? dueDate)
            {
                return new DailyRepeatSettings(interval)
                    .ToDetailString(dueDate);
            }
        }
    }
}
