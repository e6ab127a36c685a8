/*
 * An Android activity that keeps a schedule editor and a task editor as two fragments in one
 * container, showing one and hiding the other, and lets a bottom bar switch between them or turn
 * the entry into a stamp placement. The AvailableItems of the launch arguments decide which bar
 * buttons appear, and with fewer than two items the bar is hidden. SwitchFragmentAsync finds or
 * creates the target fragment, copies the visible fragment's view model state into it, hides the
 * old fragment and shows the new one in one transaction, then records the new type in the view
 * model. The stamp button makes sure both fragments exist, copies state from the current one into
 * the other, and finishes with a stamp-placement result. A hint balloon points at the stamp button
 * until the tutorial is marked shown, and it is dismissed when the activity is destroyed.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.Core.View;
using Google.Android.Material.Snackbar;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Notifications;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.Views
{
    [Activity(
        Label = "@string/view_calendar_calendar_item_creation",
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustResize
    )]
    [UsedImplicitly]
#pragma warning disable 618
    public class CalendarItemCreationActivity : ViewModelActivityBase<CalendarItemCreationActivity.Args, CalendarItemCreationViewModel>
#pragma warning restore 618
    {
        /// <summary>
        /// Launch arguments, serialized through MessagePack keys. As an IOutsider its type is
        /// CalendarItemCreation, and CanTransitToOutsider answers Ignore for any transition args.
        /// </summary>
        public class Args : ActivityArgs<CalendarItemCreationActivity>, IOutsider
        {
            /// <summary>
            /// Only serialized member (key 0). InitializeViewModel throws if it is null, and
            /// OnViewCreated and SetupView read AvailableItems from it.
            /// </summary>
            [Key(0)] public CalendarItemCreationViewModel.ICreationArgs CreationArgs { get; set; }
            
            /// <summary>
            /// Obsolete as an error, so code can't call it; it exists for the serializer, and
            /// callers use the constructor that takes creation args.
            /// </summary>
            [Obsolete("シリアライザー専用です。", true)]
            [UsedImplicitly]
            public Args()
            {
            }
            
            public Args(CalendarItemCreationViewModel.ICreationArgs creationArgs)
            {
                CreationArgs = creationArgs;
            }

            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.CalendarItemCreation;

            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
            {
                return OutsiderTransitionPermission.Ignore;
            }
        }

        /// <summary>
        /// Tells the GetOrCreate fragment methods how to set the fragment's focus: None leaves it
        /// alone, ForceNothing requests the Nothing focus operation, and ForceTitle requests
        /// TitleFocus.
        /// </summary>
        private enum FocusOverride
        {
            None,
            ForceNothing,
            ForceTitle,
        }
        
        /// <summary>
        /// Set only once the delayed balloon is shown. SetupView checks it for null so it doesn't
        /// build a second balloon, and the stamp click and destroy both dismiss it.
        /// </summary>
        private PopupWindow _hintBalloonPopup;
        
        private ViewGroup BottomNavigation => FindViewById<ViewGroup>(Resource.Id.view_calendar_item_creation_bottom_navigation);
        
        /// <summary>
        /// Visible edit fragment. Both fragments are added hidden, so this is null until the first
        /// SwitchFragmentAsync shows one; after that the other is hidden in the same commit.
        /// </summary>
        private ICalendarItemCreationFragment CurrentFragment =>
            SupportFragmentManager.Fragments.Where(x => x.IsVisible).OfType<ICalendarItemCreationFragment>().FirstOrDefault();

        protected override bool RequireApplicationStarted => true;
        protected override ToolbarType ToolbarType => ToolbarType.Close;
        protected override bool RequireReloadOnResumed => false;
        protected override int LayoutResource => Resource.Layout.Activity_CalendarItem_Creation;
        protected override int SnackbarParentViewId => Resource.Id.view_calendar_item_creation_main_container;

        public CalendarItemCreationActivity()
        {
            // Gives the main container a bottom margin equal to the bar's height while the bar is
            // visible, and 0 otherwise, so the bar doesn't cover the content.
            OnApplyWindowInsets.SubscribeWeakWithLogging(insets =>
                {
                    var layoutView = FindViewById<ViewGroup>(Resource.Id.view_calendar_item_creation_main_container);
                    ((ViewGroup.MarginLayoutParams) layoutView.LayoutParameters).BottomMargin =
                        BottomNavigation.Visibility == ViewStates.Visible ? BottomNavigation.Height : 0;
                })
                .AddTo(LifetimeCleanable);

            OnDestroyAsObservable.SubscribeWeakWithLogging(_ =>
                {
                    _hintBalloonPopup?.Dismiss();
                })
                .AddTo(LifetimeCleanable);
        }

        /// <summary>
        /// Up is routed through the same close check as back. Returning false keeps the base from
        /// also navigating.
        /// </summary>
        public override bool OnSupportNavigateUp()
        {
            OnBackPressed();
            return false;
        }

        /// <summary>
        /// Base is not called: the visible fragment's CloseWithDataCheckAsync decides whether to
        /// close. With no visible fragment, back does nothing.
        /// </summary>
        public override void OnBackPressed()
        {
            CurrentFragment?.CloseWithDataCheckAsync().Forget();
        }

        protected override CalendarItemCreationViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new CalendarItemCreationViewModel(lifecycle);

        protected override void InitializeViewModel(
            CalendarItemCreationViewModel viewModel,
            [CanBeNull] Args args
        )
        {
            // A null args or null CreationArgs throws synchronously. The view model's
            // initialization itself runs fire-and-forget.
            viewModel.InitializeAsync(args?.CreationArgs ?? throw new ArgumentNullException(nameof(args.CreationArgs)))
                .Forget();
        }

        protected override void OnViewCreated()
        {
            var bottomNavigation = BottomNavigation;
            var availableItems = Arguments.CreationArgs.AvailableItems;
            // With zero or one available item there is nothing to switch between, so the bar is
            // gone and no button is wired.
            if (availableItems.Count <= 1)
            {
                bottomNavigation.Visibility = ViewStates.Gone;
                return;
            }

            var scheduleButton = bottomNavigation.FindById<ImageView>(Resource.Id.view_calendar_item_creation_schedule);
            var taskButton = bottomNavigation.FindById<ImageView>(Resource.Id.view_calendar_item_creation_task);
            var stampButton = bottomNavigation.FindById<ImageView>(Resource.Id.view_calendar_item_creation_stamp);

            scheduleButton.Background = CreateBackground();
            scheduleButton.ImageTintList = CreateTint();
            
            // A tap on the type already shown does nothing. SwitchFragmentAsync also makes the
            // selected button non-clickable.
            scheduleButton.ClickAsViewAction(this, async () =>
                {
                    if (ViewModel.CurrentType == CalendarItemCreationViewModel.CreationType.Schedule)
                    {
                        return;
                    }

                    await SwitchFragmentAsync(CalendarItemCreationViewModel.CreationType.Schedule);
                }
            );
            
            taskButton.Background = CreateBackground();
            taskButton.ImageTintList = CreateTint();
            
            taskButton.ClickAsViewAction(this, async () =>
                {
                    if (ViewModel.CurrentType == CalendarItemCreationViewModel.CreationType.Task)
                    {
                        return;
                    }

                    await SwitchFragmentAsync(CalendarItemCreationViewModel.CreationType.Task);
                }
            );

            stampButton.Background = CreateBackground();
            stampButton.ImageTintList = CreateTint();
            // The fragment for the current type is fetched first with no previous view model, then
            // the other fragment copies its state. Both therefore hold the same entered data when
            // GetCreationState combines them. ForceNothing keeps either fragment from taking focus
            // before the activity finishes.
            stampButton.ClickAsViewAction(this, async () =>
                {
                    // Stamp takes the selected look from the other two buttons.
                    // SwitchFragmentAsync is not called, so CurrentType stays Schedule or Task.
                    scheduleButton.Selected = taskButton.Selected = false;
                    stampButton.Selected = true;

                    // Using the stamp counts as having seen the hint, so the balloon closes and
                    // the tutorial flag is set.
                    _hintBalloonPopup?.Dismiss();
                    ViewModel.UpdateTutorialShown();

                    // The keyboard is hidden only when some view holds focus and has a window
                    // token.
                    var windowToken = Window?.CurrentFocus?.WindowToken;
                    if (windowToken != null)
                    {
                        InputMethodManager.FromContext(this)
                            .HideSoftInputFromWindow(windowToken, HideSoftInputFlags.None);
                    }
                    
                    ScheduleEditFragment scheduleFragment;
                    TaskEditFragment taskFragment;
                    switch (ViewModel.CurrentType)
                    {
                        case CalendarItemCreationViewModel.CreationType.Schedule:
                            scheduleFragment = await GetOrCreateScheduleFragmentAsync(
                                ViewModel.Args,
                                null,
                                FocusOverride.ForceNothing
                            );
                            taskFragment = await GetOrCreateTaskFragmentAsync(
                                ViewModel.Args,
                                scheduleFragment.ViewModel,
                                FocusOverride.ForceNothing
                            );
                            break;
                        case CalendarItemCreationViewModel.CreationType.Task:
                            taskFragment = await GetOrCreateTaskFragmentAsync(
                                ViewModel.Args,
                                null,
                                FocusOverride.ForceNothing
                            );
                            scheduleFragment = await GetOrCreateScheduleFragmentAsync(
                                ViewModel.Args,
                                taskFragment.ViewModel,
                                FocusOverride.ForceNothing
                            );
                            break;
                        default:
                            // Only Schedule and Task have editors; any other CurrentType throws
                            // here.
                            throw new ArgumentOutOfRangeException();
                    }

                    var state = ViewModel.GetCreationState(scheduleFragment.ViewModel, taskFragment.ViewModel);
                    // Ends the activity with a StampPlacement result built from the combined state
                    // of both editors.
                    FinishWithResult(CalendarItemCreationResult.StampPlacement(state));
                }
            );

            // Each button gets its own drawable: an oval filled with the theme's highlight color
            // for the selected state only, and no drawable for other states.
            Drawable CreateBackground()
            {
                var stateListDrawable = new StateListDrawable();
                stateListDrawable.AddState(new[] {Android.Resource.Attribute.StateSelected},
                    new ShapeDrawable(new OvalShape())
                    {
                        Paint = {Color = GarvivikTheme.Current.Value.GetHighlightBackgroundColor()}
                    }
                );
                return stateListDrawable;
            }

            // Builds the icon tint from the theme's main color, passing the selected state and the
            // primaryLight color to ToColorStateList.
            ColorStateList CreateTint()
            {
                return GarvivikTheme.Current.Value.MainColor.ToColorStateList(
                    Android.Resource.Attribute.StateSelected,
                    GetColor(Resource.Color.primaryLight)
                );
            }

            // Hiding happens after wiring. For example, AvailableItems {Schedule, Stamp} hides
            // only the task button, and the bar stays visible because the count is 2.
            if (!availableItems.Contains(CalendarItemCreationType.Schedule))
            {
                scheduleButton.Visibility = ViewStates.Gone;
            }

            if (!availableItems.Contains(CalendarItemCreationType.Task))
            {
                taskButton.Visibility = ViewStates.Gone;
            }

            if (!availableItems.Contains(CalendarItemCreationType.Stamp))
            {
                stampButton.Visibility = ViewStates.Gone;
            }
        }

        protected override void SetupView(CalendarItemCreationViewModel viewModel)
        {
            var availableItems = Arguments.CreationArgs.AvailableItems;
            var stampButton = BottomNavigation.FindById<ImageView>(Resource.Id.view_calendar_item_creation_stamp);

            // The balloon needs a visible bar (more than one item), an available stamp button, a
            // tutorial not yet shown, and no balloon already created.
            if (availableItems.Count > 1 &&
                availableItems.Contains(CalendarItemCreationType.Stamp) &&
                !viewModel.GetIsTutorialShown() &&
                _hintBalloonPopup == null)
            {
                UIDispatcher.DispatchTaskAsync(async () =>
                    {
                        // Waits one second before showing. The balloon's callback marks the
                        // tutorial as shown.
                        await Task.Delay(TimeSpan.FromSeconds(1));
                        var balloon = new HintBalloonView(this);
                        balloon.SetText(Resource.String.ScheduleEditBalloon);
                        _hintBalloonPopup = balloon.Show(stampButton, GravityFlags.Top, () => viewModel.UpdateTutorialShown());

                        // Each time the notification frame reports a new rect, the popup is moved
                        // back against the stamp button, for example when a snackbar shifts the
                        // layout. The subscription is tied to SetupViewCleanable.
                        FindViewById<LayoutNotificationFrameLayout>(SnackbarParentViewId)
                            .CurrentRect.SubscribeWeakWithLogging(x =>
                                {
                                    UIDispatcher.DispatchAndForget(() =>
                                    {
                                        _hintBalloonPopup?.Update(stampButton, _hintBalloonPopup.Width, _hintBalloonPopup.Height);
                                    });
                                }
                            )
                            .AddTo(SetupViewCleanable);
                    }
                )
                .Forget();
            }

            // Shows the editor for the current type. When IsStateRestoreRequired reports the other
            // type, that editor is also created, kept hidden, with no state copy and no focus
            // override.
            async Task SetupContentFragmentAsync()
            {
                await SwitchFragmentAsync(viewModel.CurrentType);
                switch (viewModel.CurrentType)
                {
                    case CalendarItemCreationViewModel.CreationType.Schedule:
                        if (viewModel.IsStateRestoreRequired(CalendarItemCreationViewModel.CreationType.Task))
                        {
                            await GetOrCreateTaskFragmentAsync(
                                viewModel.Args,
                                null,
                                FocusOverride.None
                                );
                        }

                        break;
                    case CalendarItemCreationViewModel.CreationType.Task:
                        if (viewModel.IsStateRestoreRequired(CalendarItemCreationViewModel.CreationType.Schedule))
                        {
                            await GetOrCreateScheduleFragmentAsync(
                                viewModel.Args,
                                null,
                                FocusOverride.None
                                );
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            SetupContentFragmentAsync().Forget();
        }

        protected override Snackbar CreateSnackbarForNotification(View parentView, InAppNotificationPayload payload)
        {
            // Anchors the snackbar to the bottom bar while the bar isn't Gone, so the snackbar
            // appears above the bar. With a null anchor it stays at the bottom.
            var baseSnackbar = base.CreateSnackbarForNotification(parentView, payload);

            var bottomNavigation = BottomNavigation;
            baseSnackbar.SetAnchorView(
                bottomNavigation.Visibility != ViewStates.Gone ? FindViewById(Resource.Id.view_calendar_item_creation_bottom_navigation) : null
            );

            return baseSnackbar;
        }

        private async Task SwitchFragmentAsync(CalendarItemCreationViewModel.CreationType targetType)
        {
            var currentFragment = CurrentFragment;
            var bottomNavigation = BottomNavigation;

            
            // If the outgoing editor had its title focused, the incoming one is forced to focus
            // its title, so focus follows the switch.
            var focusOverride = currentFragment?.ViewModel.HasTitleFocused == true
                ? FocusOverride.ForceTitle
                : FocusOverride.None;

            GarvivikFragmentBase nextFragment;
            switch (targetType)
            {
                case CalendarItemCreationViewModel.CreationType.Schedule:
                {
                    // The outgoing view model is passed so the state copies over. It is null on
                    // the first switch, when nothing is visible, and then no copy happens.
                    var scheduleFragment = await GetOrCreateScheduleFragmentAsync(ViewModel.Args, currentFragment?.ViewModel, focusOverride);
                    nextFragment = scheduleFragment;

                    var scheduleButton = bottomNavigation.FindById<View>(Resource.Id.view_calendar_item_creation_schedule);
                    // The selected button is made non-clickable and the other is re-enabled, so a
                    // tap on the shown type can't switch again.
                    scheduleButton.Selected = true;
                    scheduleButton.Clickable = false;
                        
                    var taskButton = bottomNavigation.FindById<View>(Resource.Id.view_calendar_item_creation_task);
                    taskButton.Selected = false;
                    taskButton.Clickable = true;
                    break;
                }
                case CalendarItemCreationViewModel.CreationType.Task:
                {
                    var taskFragment = await GetOrCreateTaskFragmentAsync(ViewModel.Args, currentFragment?.ViewModel, focusOverride);
                    nextFragment = taskFragment;

                    var scheduleButton = bottomNavigation.FindById<View>(Resource.Id.view_calendar_item_creation_schedule);
                    scheduleButton.Selected = false;
                    scheduleButton.Clickable = true;
                        
                    var taskButton = bottomNavigation.FindById<View>(Resource.Id.view_calendar_item_creation_task);
                    taskButton.Selected = true;
                    taskButton.Clickable = false;
                    break;
                }
                default:
                    throw new ArgumentOutOfRangeException();
            }

            // ToDisposable commits when the using block ends, so hiding the old fragment and
            // showing the new one land in one commit.
            using (var transaction = SupportFragmentManager.BeginTransaction().ToDisposable(x => x.Commit()))
            {
                if (currentFragment != null)
                {
                    transaction.Value.Hide((GarvivikFragmentBase) currentFragment);
                }

                transaction.Value.Show(nextFragment);
            }

            // The type is recorded only after the commit, so CurrentType matches the fragment now
            // shown.
            ViewModel.UpdateCurrentType(targetType);
        }

        private async Task<ScheduleEditFragment> GetOrCreateScheduleFragmentAsync(
            [NotNull] CalendarItemCreationViewModel.ICreationArgs args,
            ICalendarItemCreationTargetViewModel previousViewModel,
            FocusOverride focusOverride
        )
        {
            // The schedule parameters come from the launch args on every call. They are used both
            // to create the fragment and to copy state into it.
            var parameters =args.GetScheduleParameters();
            // Looked up by tag, so one instance is reused across calls, including one the fragment
            // manager already holds.
            var scheduleFragment = SupportFragmentManager.FindFragmentByTag("ScheduleEditFragment") as ScheduleEditFragment;
            if (scheduleFragment == null)
            {
                // Created only when absent, then added to the main container and hidden in the
                // same commit; the caller decides when to show it.
                scheduleFragment = ScheduleEditFragment.Args.Create(
                    parameters,
                    ScheduleEditFragment.ParentType.CalendarItemCreationActivity
                ).CreateFragment();
                
                using (var transaction = SupportFragmentManager.BeginTransaction().ToDisposable(x => x.Commit()))
                {
                    transaction.Value.Add(
                        Resource.Id.view_calendar_item_creation_main_container,
                        scheduleFragment,
                        "ScheduleEditFragment"
                    );
                    transaction.Value.Hide(scheduleFragment);
                }
            }

            if (previousViewModel != null)
            {
                // Copies the entered state from the other editor's view model into this one, using
                // the schedule parameters.
                await scheduleFragment.ViewModel.CopyStatusAsync(
                    parameters,
                    previousViewModel
                );
            }

            switch (focusOverride)
            {
                case FocusOverride.None:
                    break;
                case FocusOverride.ForceNothing:
                    scheduleFragment.ViewModel.OverrideFocusOperation(
                        CalendarItemCreationFocusOperation.Nothing
                    );
                    break;
                case FocusOverride.ForceTitle:
                    scheduleFragment.ViewModel.OverrideFocusOperation(
                        CalendarItemCreationFocusOperation.TitleFocus
                    );
                    break;
            }

            // Only a view model that is already Prepared is reloaded, so a newly created fragment
            // skips this step.
            if (scheduleFragment.ViewModel.Prepared.Value)
            {
                await scheduleFragment.ViewModel.ReloadAsync();
            }
            
            return scheduleFragment;
        }

        /// <summary>
        /// Same steps as the schedule version, but with the task parameters, the TaskEditFragment
        /// tag and the task fragment's view model.
        /// </summary>
        private async Task<TaskEditFragment> GetOrCreateTaskFragmentAsync(
            [NotNull] CalendarItemCreationViewModel.ICreationArgs args,
            ICalendarItemCreationTargetViewModel previousViewModel,
            FocusOverride focusOverride
        )
        {
            var parameters = args.GetTaskParameters();
            // The tag must match the one used in Add below, or each call would add another task
            // fragment.
            var taskFragment = SupportFragmentManager.FindFragmentByTag("TaskEditFragment") as TaskEditFragment;
            if (taskFragment == null)
            {
                taskFragment = TaskEditFragment.Args.Create(
                    parameters,
                    TaskEditFragment.ParentType.CalendarItemCreationActivity
                ).CreateFragment();
                
                using (var transaction = SupportFragmentManager.BeginTransaction().ToDisposable(x => x.Commit()))
                {
                    transaction.Value.Add(
                        Resource.Id.view_calendar_item_creation_main_container,
                        taskFragment,
                        "TaskEditFragment"
                    );
                    transaction.Value.Hide(taskFragment);
                }
            }

            if (previousViewModel != null)
            {
                // Brings the schedule editor's entered state into the task editor when switching
                // or placing a stamp.
                await taskFragment.ViewModel.CopyStatusAsync(
                    parameters,
                    previousViewModel
                );
            }

            switch (focusOverride)
            {
                case FocusOverride.None:
                    break;
                case FocusOverride.ForceNothing:
                    taskFragment.ViewModel.OverrideFocusOperation(
                        CalendarItemCreationFocusOperation.Nothing
                    );
                    break;
                case FocusOverride.ForceTitle:
                    taskFragment.ViewModel.OverrideFocusOperation(
                        CalendarItemCreationFocusOperation.TitleFocus
                    );
                    break;
            }

            // Reload runs after the copy and focus override, so a prepared editor refreshes with
            // the copied state.
            if (taskFragment.ViewModel.Prepared.Value)
            {
                await taskFragment.ViewModel.ReloadAsync();
            }
            
            return taskFragment;
        }
    }
}
