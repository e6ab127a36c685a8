/*
 * Edits a yearly repeat, where only the end date can be changed: the recurrence is anchored to the
 * parent view model's Date with interval 0. Each created view gets its end-date row wired and,
 * while a parent activity is present, follows the parent's SelectedDate into _repeatEndsOn.
 * SetupView waits for the parent's Prepared to turn true, loads the date and end date once, then
 * stops listening. GetResult and both descriptions build a YearlyRepeatSettings from the date on
 * each call.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using AndroidX.AppCompat.App;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Logics;
using Garvivik.Shared;
using Garvivik.Shared.Logics;
using View = Android.Views.View;

namespace Garvivik.Client.Droid.Views
{
    public partial class RoutineEditFragment
    {
        public class YearlyEditor
            : ViewModelFragmentBase<YearlyEditor.Args, EmptyViewModel>, IRoutineEditFragment
        {
            public class Args : FragmentArgs<YearlyEditor>
            {
                public static Args Create()
                {
                    return new Args();
                }
            }

            TextView? _endDateText;
            /// <summary>
            /// Reference date from the parent view model; the yearly settings are computed from it.
            /// </summary>
            UserDate _date;
            UserDate? _repeatEndsOn;

            #region FragmentBase

            protected override int LayoutResource { get; } = Resource.Layout.fragment_routine_edit_yearly;
            protected override bool RequireApplicationStarted => false;

            public string GetTitle(Context context)
            {
                return context.GetString(Resource.String.fragment_title_routine_repeat_settings_yearly);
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
            /// Measured once on first read and cached; a negative measurement counts as unmeasured
            /// and is taken again.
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

            public YearlyEditor()
            {
                // No attach check at the start: the end-date row is wired in any case, and only
                // the SelectedDate subscription below is skipped when Parent is null.
                this.OnViewCreatedAsObservable
                    .SubscribeWeakWithLogging(args =>
                    {
                        var listItem = args.View.FindById<TwoLineListItem>(Resource.Id.fragment_routine_edit_yearly_end);
                        listItem.Clickable = true;
                        listItem.IconVisibility = ViewStates.Gone;
                        listItem.ClickAsViewAction(this, async () =>
                        {
                            if (!this.IsAttached()) return;

                            await this.RequireParent().ExpandBottomSheet();
                        });
                        _endDateText = listItem.FindById<TextView>(Android.Resource.Id.Text1);
                        listItem.Title = this.GetString(Resource.String.fragment_title_routine_repeat_end);

                        var parent = Parent;
                        if (parent == null) return;

                        parent.SelectedDate
                            .SubscribeWeakWithLogging(x =>
                            {
                                _repeatEndsOn = x;
                                _endDateText!.Text = RoutineEditActivity.GetDueString(x);
                            }).AddTo(ViewCleanable);
                    }).AddTo(LifetimeCleanable);
            }


            #region Initialize

            /// <summary>
            /// Rents a two-element array for the [x, y] that GetLocationOnScreen fills and keeps y;
            /// the using returns the array to the pool.
            /// </summary>
            int GetDueDateLayoutTop()
            {
                var targetView = View.FindById<View>(Resource.Id.fragment_routine_edit_yearly_end);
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
            /// The parent's repeat type is not checked: the date and end date are taken whatever
            /// the routine repeated by before, since no yearly-only value is restored.
            /// </summary>
            void InitializeFromParentData()
            {
                var parentSettings = this.RequireParent().ViewModel.RoutineParameters;
                _date = this.RequireParent().ViewModel.Date;
                _repeatEndsOn = parentSettings?.RepeatEndsOn;
            }

            protected override void SetupView(EmptyViewModel viewModel, View view)
            {
                if (!this.IsAttached()) return;

                var d = new SingleAssignmentDisposable();
                // Fills the end date once on the first true Prepared with the view present, then
                // disposes itself through the SingleAssignmentDisposable.
                d.Disposable = this.RequireParent().ViewModel.Prepared
                    .Where(x => x && View != null && this.IsAttached())
                    .SubscribeWeakWithLogging(x =>
                    {
                        this.InitializeFromParentData();
                        _endDateText!.Text = RoutineEditActivity.GetDueString(_repeatEndsOn);
                        d.Dispose();
                    });
               
            }

            #endregion

            /// <summary>
            /// The settings are built with interval 0, and Interval is not assigned here, so it
            /// keeps the RoutineParameters default.
            /// </summary>
            public RoutineParameters GetResult()
            {
                var settings =
                    new YearlyRepeatSettings(0, _date);
                return new RoutineParameters
                {
                    IsEnabled = true,
                    RepeatType = settings.RepeatType,
                    RepeatParameter1 = settings.RepeatParameter1,
                    RepeatParameter2 = settings.RepeatParameter2,
                    RepeatEndsOn = _repeatEndsOn
                };
            }
            
            public string GetRoutineDescription(UserDate? dueDate)
            {
                return new YearlyRepeatSettings(0, _date).ToDetailString(dueDate);
            }

            /// <summary>
            /// Static form that takes the anchor date explicitly, for callers without a fragment.
            /// </summary>
            public static string GetRoutineDescription(UserDate date, UserDate? dueDate)
            {
                return new YearlyRepeatSettings(0, date).ToDetailString(dueDate);
            }

        }
    }
}
