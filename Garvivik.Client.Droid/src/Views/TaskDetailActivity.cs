/*
 * Shows one to-do task read-only and sends the user's actions on it to the view model's commands.
 * The constructor registers every result handler and options-menu action up front. Dialogs and
 * child activities opened later report back into those handlers, which run a command and then
 * reload the view model or finish. OnViewCreated builds the attachment adapter and one property
 * row per entry of _propertyViewTypes. SetupView fills those rows and the title, status, star,
 * date, location, comment and attachment areas from the view model, then invalidates the options
 * menu so OnCreateOptionsMenu rebuilds it from the current commands. The nested Args type
 * describes which task to show, and ViewProperty and the two delete dialogs are helpers used only
 * by this activity.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Chip;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Procedures.Attachment;
using Garvivik.Shared;
using Garvivik.Shared.Media;
using MessagePack;
using Color = Android.Graphics.Color;
using Application = Android.App.Application;
using ColorStateList = Android.Content.Res.ColorStateList;


namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Locked to portrait. The generic base pairs Args with TaskDetailViewModel and supplies the
    /// ViewModel, Arguments, RegisterOnViewResult, RegisterMenuAction and LifetimeCleanable members
    /// used throughout.
    /// </summary>
    [Activity(
         Label = "@string/view_todo_task_detail",
         ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class TaskDetailActivity
        : ViewModelActivityBase<
            TaskDetailActivity.Args,
            TaskDetailViewModel
        >
    {
        /// <summary>
        /// Null until SetupView first shows the tutorial hint. The null check there keeps a second
        /// popup from being created on later SetupView calls. It is dismissed on destroy and before
        /// the editor opens.
        /// </summary>
        PopupWindow? _hintBalloonPopup;
        /// <summary>
        /// Created in OnViewCreated. The image-selection result handler returns early while it is
        /// null, because the post-attach scrolling needs the adapter.
        /// </summary>
        DetailViewAttachmentAdapter<TaskDetailViewModel>? _attachmentAdapter;

        protected override int LayoutResource => 2131493181;
        /// <summary>
        /// A modal launch (IsModal true) gets a close button. Without Arguments, or when IsModal is
        /// false, the toolbar shows back.
        /// </summary>
        protected override ToolbarType ToolbarType => Arguments?.IsModal ?? false ? ToolbarType.Close : ToolbarType.Back;
        protected override bool RequireApplicationStarted => true;
        /// <summary>
        /// Each view accessor calls FindViewById on every access and does not cache. The
        /// null-forgiving operator assumes the layout contains the id, which is why several methods
        /// copy a view into a local before using it several times.
        /// </summary>
        RecyclerView AttachmentsRecyclerView => FindViewById<RecyclerView>(2131297435)!; 
        LinearLayout PropertyViewsLayout => FindViewById<LinearLayout>(2131297451)!; 
        TextView TitleText => FindViewById<TextView>(2131297455)!; 
        View StatusArea => FindViewById<View>(2131297452)!; 
        ImageView StatusIcon => FindViewById<ImageView>(2131297453)!; 
        View StarArea => FindViewById<View>(2131297449)!; 
        ImageView StarIcon => FindViewById<ImageView>(2131297450)!; 
        RangedDate DateView => FindViewById<RangedDate>(2131297442)!; 
        View DateDivider => FindViewById<View>(2131297443)!; 
        TextView LocationText => FindViewById<TextView>(2131297446)!; 
        View LocationAreaView => FindViewById<View>(2131297447)!; 
        TextView CommentText => FindViewById<TextView>(2131297437)!; 
        View CommentAreaView => FindViewById<View>(2131297438)!; 
        View LocationCommentDivider => FindViewById<View>(2131297448)!; 
        View AttachmentsDivider => FindViewById<View>(2131297436)!;

        /// <summary>
        /// Maps each row type to the row created for it in OnViewCreated. SetupView skips any type
        /// missing here.
        /// </summary>
        readonly Dictionary<PropertyViewType, OneLineListItem> _propertyViews = new();
        /// <summary>
        /// Tint used only for the unstarred icon. The starred icon gets a null tint, so its
        /// drawable keeps its own colors.
        /// </summary>
        static readonly ColorStateList _starTint = KnownColors.LightBlack.ToColorStateList();

        /// <summary>
        /// The order of this list is both the order the rows are added to PropertyViewsLayout and
        /// the order SetupView updates them.
        /// </summary>
        static readonly IReadOnlyList<PropertyViewType> _propertyViewTypes = new[]
        {
            PropertyViewType.Project,
            PropertyViewType.Label,
            PropertyViewType.Reminder,
            PropertyViewType.Routine,
            PropertyViewType.Parent
        };

        /// <summary>
        /// Everything is registered in the constructor, so the handlers exist before any dialog or
        /// child activity can return a result. Each subscription is added to LifetimeCleanable so
        /// it ends with the activity.
        /// </summary>
        public TaskDetailActivity()
        {
            // The analytics event fires only on the first resume, so coming back from a child
            // screen does not count as a second view.
            OnResumeAsObservable
               .Where(x => x.IsFirstCall)
               .SubscribeWeakWithLogging(_ =>
               {
                    GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new TaskDetail());
               })
               .AddTo(LifetimeCleanable);

            // Dismissing on destroy keeps the hint popup from outliving the activity's window.
            OnDestroyAsObservable
               .SubscribeWeakWithLogging(_ =>
               {
                   _hintBalloonPopup?.Dismiss();
               })
               .AddTo(LifetimeCleanable);

            // Custom Tabs を使ったのちUICacheが残る件対応
            PlatformGarvivikApplication.Current.MapApplication.RegisterCustomTabsResultAction(this);

            // The new files are attached through AttachCommand, and the view model is reloaded so
            // that AttachmentFiles includes them. Execution then switches back to the main thread
            // before any view is touched. If the adapter or the command is missing, the selection
            // is dropped without a message.
            ImageSelectionDialog.RegisterResultAction(this, async (files) =>
            {
                if (_attachmentAdapter == null) { return; }
                if (ViewModel.Commands?.AttachCommand is not { } command) { return; }

                await command.ExecuteAsync(files);
                await ViewModel.ReloadAsync();
                await UIDispatcher.OnMainThread();

                var scrollView = FindViewById<AndroidX.Core.Widget.NestedScrollView>(2131297440)!;
                // Worked example for the first lambda: with attachments Top 2000, scroll view
                // Height 800 and ScrollY 500, 2000 - 800 = 1200 > 500, so the second lambda
                // scrolls to the list's bottom. With ScrollY 1300 the test fails and the position
                // is left alone.
                AttachmentFileHelper.NotifyAfterAttached(this, scrollView, _attachmentAdapter,
                    scroll =>
                    {
                        // 最下部に手動で移動させるかどうかを判定するための関数
                        var attachmentsTop = AttachmentsRecyclerView.Top;
                        // アタッチメントのトップが最下部より下にあるなら自動移動する
                        return (attachmentsTop - scroll.Height) > scroll.ScrollY;
                    },
                    scroll =>
                    {
                        // アタッチメントリストのボトムまでスクロールさせる
                        scroll.SmoothScrollTo(0, AttachmentsRecyclerView.Bottom);
                    });
            });

            // Answer to the non-repeating delete confirmation. A confirmed delete always uses
            // scope All, and the activity then finishes because the task it showed is gone.
            RegisterOnViewResult<DirectDeleteDialog.Result>(async x =>
            {
                if (x.IsCanceled) { return; }
                if (ViewModel.Commands?.DeleteCommand is not { } command) { return; }

                await command.ExecuteAsync(RoutineApplicableScope.All);
                await UIDispatcher.OnMainThread();
                Finish();
            });

            // x.Parameter is the items array given to SelectionDeleteDialog.Create, so
            // SelectedIndex maps straight to a scope. For example, index 1 gives After and index 2
            // gives Only.
            RegisterOnViewResult<SelectionDeleteDialog.Result>(async x =>
            {
                if (x.IsCanceled) { return; }
                if (ViewModel.Commands?.DeleteCommand is not { } command) { return; }

                var strategy = x.Parameter[x.SelectedIndex];
                await command.ExecuteAsync(strategy);
                await UIDispatcher.OnMainThread();
                Finish();
            });

            // Runs only when the image viewer reports a delete and the file has an attachment id;
            // other files are ignored. The reload then drops the file from AttachmentFiles.
            RegisterOnViewResult<ImageDetailResult>(async (result) =>
            {
                if (result.IsDelete && result.DeleteTargetFile.AttachmentFileId.HasValue && ViewModel.Commands != null)
                {
                    await ViewModel.Commands.DeleteAttachmentAsync(result.DeleteTargetFile.AttachmentFileId.Value);
                    await ViewModel.ReloadAsync();
                }
            });

            // A completed edit is passed on to this activity's caller as an Ok result carrying the
            // editor's intent, and this screen closes. A cancelled edit leaves it open.
            RegisterOnViewResult<TaskEditResult>(x =>
            {
                if (x.IsCanceled) { return; }

                SetResult(Result.Ok, x.ToIntent());
                Finish();
            });

            // Confirming the subtask appeal opens the plan guidance screen.
            RegisterOnViewResult<PremiumSubtaskAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) { return; }

                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            });

            // Confirming the account appeal opens account creation.
            RegisterOnViewResult<AccountImageAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) { return; }

                StartActivity(new AccountCreationActivity.Args().ToIntent(this));
            });

            // When HasFeature is false, the appeal dialog is shown instead and nothing else
            // happens. Its answer arrives in the handler above. A command without a TaskId also
            // does nothing.
            RegisterMenuAction(2131297454, async (_) =>
            {
                if (ViewModel.Commands?.AddSubtaskCommand is not { } command) { return; }

                var isPremiumFunctionsAppliable = command.HasFeature();
                if (!isPremiumFunctionsAppliable)
                {
                    await PremiumSubtaskAppealDialog.Create(this).ShowAsync(this);
                    return;
                }

                if (command.TaskId is not { } taskId) { return; }

                var intent = TaskListActivity.Args.CreateSubtask(taskId).ToIntent(this);
                StartActivity(intent);
            });

            // GetEditorParameters returns one of two parameter kinds. A task copy opens the task
            // editor, and a calendar-item copy opens calendar item creation wrapped in TaskCopy
            // args. Any other kind falls through and nothing opens.
            RegisterMenuAction(2131297441, (_) =>
            {
                if (ViewModel.Commands?.CopyCommand is not { } command) { return; }

                var copy = command.GetEditorParameters();
                switch (copy)
                {
                    case TaskEditViewModel.ITaskEditEditorParameters taskCopy:
                        StartActivityForResult<TaskEditActivity>(TaskEditActivity.Args.Create(taskCopy));
                        break;

                    case TaskEditViewModel.ICalendarItemCreationEditorParameters calendarItemCopy:
                        StartActivityForResult<CalendarItemCreationActivity>(new CalendarItemCreationActivity.Args(
                            new CalendarItemCreationViewModel.CreationArgs.TaskCopy(calendarItemCopy)));
                        break;
                }
            });

            // Repeating tasks first ask which occurrences to delete. That dialog needs the start
            // date, and StartsAt! assumes a repeating task always has one. Other tasks get a plain
            // confirmation whose wording depends on HasSubTask. Both answers come back through the
            // handlers registered above.
            RegisterMenuAction(2131297444, async (_) =>
            {
                if (ViewModel.Commands?.DeleteCommand is not { } command) { return; }

                if (command.IsRepeatDelete)
                {
                    await SelectionDeleteDialog.Create(BaseContext, ViewModel.StartsAt!.Value.Date).ShowAsync(this);
                }
                else
                {
                    await DirectDeleteDialog.Create(BaseContext, ViewModel.HasSubTask).ShowAsync(this);
                }
            });

            // Users who need the account appeal see it instead of the image picker. Only the
            // picker's result reaches the attach handler.
            RegisterMenuAction(2131297434, async (_) =>
            {
                if (ViewModel.Commands == null) { return; }

                if (AccountImageAppealDialog.NeedsAppealFor(GarvivikApplication.Current.UserContext))
                {
                    await AccountImageAppealDialog.Create().ShowAsync(this);
                }
                else
                {
                    await ImageSelectionDialog.Create().ShowAsync(this);
                }
            });

            // The hint is closed and the tutorial marked as shown before the editor opens, so the
            // balloon will not reappear. The editor is started with request code 0 and data built
            // from EditCommand.
            RegisterMenuAction(2131297445, (_) =>
            {
                if (ViewModel.Commands == null) { return; }

                _hintBalloonPopup?.Dismiss();
                ViewModel.UpdateTutorialShown();

                StartActivityForResult(TaskEditActivity.Args.Create(ViewModel.Commands.EditCommand.ToEditData()).ToIntent(this), 0);
            });
        }

        protected override TaskDetailViewModel CreateViewModel(IViewStateLifecycle lifecycle)
            => new(lifecycle);

        /// <summary>
        /// InitializeAsync is started but not awaited, so the view can be built before data has
        /// loaded. OnCreateOptionsMenu inflates nothing until Prepared is true.
        /// </summary>
        protected override void InitializeViewModel(TaskDetailViewModel viewModel, Args args)
        {
            ViewModel.InitializeAsync(args.Data).Forget();
        }

        protected override void OnViewCreated()
        {
            var recyclerView = AttachmentsRecyclerView;
            // The adapter reads its items from the view model through the selector, so after a
            // ReloadAsync it takes the list from AttachmentFiles.
            _attachmentAdapter = new DetailViewAttachmentAdapter<TaskDetailViewModel>(
                ViewLifecycleOwner,
                ViewModel,
                vm => vm.AttachmentFiles);
            _attachmentAdapter.SetupWithRecyclerView(recyclerView);

            // Clearing the map before refilling it means that if this runs again, the map holds
            // only the rows created in this pass. Rows are not clickable and are appended in
            // _propertyViewTypes order.
            _propertyViews.Clear();
            var propertyViewsLayout = PropertyViewsLayout;
            foreach (var viewType in _propertyViewTypes)
            {
                var view = new OneLineListItem(this);
                view.Clickable = false;
                propertyViewsLayout.AddView(view);

                _propertyViews[viewType] = view;
            }

            // Tapping an attachment opens the image viewer on the full list at the tapped index,
            // passing the tapped ImageView to ShowActivity.
            _attachmentAdapter.AttachmentFileSelected
                .SubscribeAsViewAction(this, x =>
                {
                    new ImageDetailActivity.Args(ViewModel.AttachmentFiles, x.Index, true)
                        .ShowActivity(this, x.ImageView);
                })
                .AddTo(LifetimeCleanable);

            // The tap is ignored unless CanOpenMap is true. Location! assumes a location exists
            // whenever opening the map is allowed.
            LocationAreaView
               .ClickAsViewAction(this, async () =>
               {
                   if (ViewModel.CanOpenMap is false) { return; }

                   await PlatformGarvivikApplication.Current.MapApplication
                      .OpenByAddressAsync(ViewModel.Location!, this);
               }, ExecutingViewState.KeepCurrent);

            // The area is made unclickable while the change is saved, so a double tap cannot start
            // a second request. It is re-enabled only after the reload and the switch back to the
            // main thread.
            StarArea
               .ClickAsViewAction(this, async () =>
               {
                   StarArea.Clickable = false;
                   await ViewModel.ChangeStar(!ViewModel.IsStarred);

                   await ViewModel.ReloadAsync();
                   await UIDispatcher.OnMainThread();

                   StarArea.Clickable = true;
               }, ExecutingViewState.KeepCurrent);

            // Same pattern as the star: block taps, flip IsFinished, reload, then re-enable on the
            // main thread.
            StatusArea
               .ClickAsViewAction(this, async () =>
               {
                   StatusArea.Clickable = false;
                   await ViewModel.ChangeStatus(!ViewModel.IsFinished);

                   await ViewModel.ReloadAsync();
                   await UIDispatcher.OnMainThread();

                   StatusArea.Clickable = true;
               }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(TaskDetailViewModel viewModel)
        {
            // The hint shows only when editing is enabled, the tutorial has not been seen, and no
            // popup exists yet. Dismissing it marks the tutorial as shown, so later SetupView
            // calls skip it.
            if (viewModel.Commands?.EditCommand.Visibility == TaskDetailViewModel.CommandVisibility.Enabled && !viewModel.GetIsTutorialShown())
            {
                if (_hintBalloonPopup == null)
                {
                    UIDispatcher.DispatchAndForget(() =>
                        {
                            var hintBalloon = new HintBalloonView(this);
                            hintBalloon.SetText(2131755818);// タスク編集が見づらいため一時的に編集ボタンを表示するポップアップを表示する

                            // The balloon is placed 48 dp (converted to pixels) from the left and
                            // at the action bar's height from the top, anchored to the view whose
                            // id is also used for the scroll view in the attach handler.
                            _hintBalloonPopup = hintBalloon.Show
                            (
                                parent: FindViewById<View>(2131297440),
                                location: new Point((int)48f.DipToPixels(), SupportActionBar!.Height),
                                balloonAlignment: GravityFlags.Left | GravityFlags.Bottom,
                                popupGravity: GravityFlags.Right | GravityFlags.Top,
                                onDismiss: () => viewModel.UpdateTutorialShown()
                            );
                        },
                        forceDispatch: true);
                }
            }
            

            TitleText.Text = viewModel.Title;

            // The icon drawable is chosen by IsFinished and tinted with the project color in
            // either state.
            StatusIcon.SetImageDrawable(Application.Context.GetDrawable(
                viewModel.IsFinished ? 2131231221 : 2131231220));
            StatusIcon.ImageTintList = viewModel.ProjectColor.ToColorStateList();

            StarIcon.SetImageDrawable(Application.Context.GetDrawable(
                viewModel.IsStarred ? 2131231218 : 2131231217));
            StarIcon.ImageTintList = viewModel.IsStarred ? null : _starTint;

            // Hiding an end time equal to the start is turned off only when the screen was opened
            // from the calendar.
            DateView.HideEndsAtOnSameValue = !viewModel.FromCalendar;

            // Either bound is enough to show the date. When both are null, the date view and its
            // divider are hidden.
            if (viewModel.StartsAt != null || viewModel.EndsAt != null)
            {
                DateView.StartsAt = viewModel.StartsAt;
                DateView.EndsAt = viewModel.EndsAt;
                DateView.IsAllday = viewModel.IsAllday;
            }
            else
            {
                DateView.Visibility = ViewStates.Gone;
                DateDivider.Visibility = ViewStates.Gone;
            }

            // GetViewProperty returns Invisible when a row's data is absent, and ApplyTo then
            // hides that row. TryGetValue skips types that have no row.
            foreach (var viewType in _propertyViewTypes)
            {
                if (!_propertyViews.TryGetValue(viewType, out var view)) { continue; }

                var property = GetViewProperty(viewType, viewModel);
                property.ApplyTo(view);
            }

            // The divider shows when a location or a comment exists, even if only one of them
            // does.
            LocationCommentDivider.Visibility = (!string.IsNullOrEmpty(viewModel.Location) || !string.IsNullOrEmpty(viewModel.Comment)).ToViewState();

            var needsViewLocation = !string.IsNullOrEmpty(viewModel.Location);
            var locationAreaView = LocationAreaView;
            locationAreaView.Visibility = needsViewLocation.ToViewState();

            var locationText = LocationText;
            if (!string.IsNullOrEmpty(viewModel.Location))
            {
                locationText.Text = viewModel.Location;
            }
            // A location that can be opened in a map is blue and clickable; otherwise it is black
            // and not clickable. The click handler also checks CanOpenMap.
            if (viewModel.CanOpenMap)
            {
                locationText.SetTextColor(KnownColors.Blue.ToAndroidColor());
                locationAreaView.Clickable = true;
            }
            else
            {
                locationText.SetTextColor(KnownColors.Black.ToAndroidColor());
                locationAreaView.Clickable = false;
            }

            var needsViewComment = !string.IsNullOrEmpty(viewModel.Comment);
            CommentAreaView.Visibility = needsViewComment.ToViewState();
            if (!string.IsNullOrEmpty(viewModel.Comment))
            {
                var commentText = CommentText;
                commentText.Text = viewModel.Comment;
                commentText.SetSelectedAutoLink();
            }

            // The divider and the list share one visibility: shown when there is at least one
            // file, gone at zero.
            var needsViewAttachments = viewModel.AttachmentFiles.Count > 0;
            var attachmentDivider = AttachmentsDivider;
            var attachmentsRecyclerView = AttachmentsRecyclerView;
            attachmentDivider.Visibility = attachmentsRecyclerView.Visibility = needsViewAttachments.ToViewState();

            // Invalidating the menu makes OnCreateOptionsMenu run again, so menu items follow the
            // commands just loaded.
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Until the view model is prepared and has commands, nothing is inflated and the menu
        /// stays empty. It still returns true, so a later InvalidateOptionsMenu can fill it. Each
        /// item's visibility comes from its command.
        /// </summary>
        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            if (ViewModel.Prepared.Value && ViewModel.Commands is { } commands)
            {
                MenuInflater.Inflate(2131558422, menu);

                SetupMenuItem(menu?.FindItem(2131297454), commands.AddSubtaskCommand);
                SetupMenuItem(menu?.FindItem(2131297441), commands.CopyCommand);
                SetupMenuItem(menu?.FindItem(2131297444), commands.DeleteCommand);
                SetupMenuItem(menu?.FindItem(2131297434), commands.AttachCommand);
                SetupMenuItem(menu?.FindItem(2131297445), commands.EditCommand);
            }

            base.OnCreateOptionsMenu(menu);
            return true;
        }

        /// <summary>
        /// Maps a row type to its content. For example, a Project with name "Home" gives a row with
        /// that name, the project icon and the project color. Label checks only for null, and
        /// Parent depends on IsSubtask rather than on the title. A type not listed throws.
        /// </summary>
        static ViewProperty GetViewProperty(PropertyViewType viewType, TaskDetailViewModel viewModel)
        {
            switch (viewType)
            {
                case PropertyViewType.Project:
                    if (!string.IsNullOrEmpty(viewModel.ProjectName)) 
                        return new(2131231170, viewModel.ProjectName, viewModel.ProjectColor.ToAndroidColor());
                    break;

                case PropertyViewType.Label:
                    if (viewModel.LabelDescription != null)
                        return new(2131231164, viewModel.LabelDescription);
                    break;

                case PropertyViewType.Reminder:
                    if (!string.IsNullOrEmpty(viewModel.ReminderDescription))
                        return new(2131231114, viewModel.ReminderDescription);
                    break;

                case PropertyViewType.Routine:
                    if (!string.IsNullOrEmpty(viewModel.RoutineDescription))
                        return new(2131231210, viewModel.RoutineDescription);
                    break;

                case PropertyViewType.Parent:
                    if (viewModel.IsSubtask)
                        return new(2131231204, viewModel.ParentTaskTitle);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(viewType), viewType, null);
            }

            return ViewProperty.Invisible;
        }

        /// <summary>
        /// Only Hidden changes the item, by making it invisible. Enabled and every other visibility
        /// leave the item as it was inflated, and a null item is ignored.
        /// </summary>
        internal static void SetupMenuItem(IMenuItem? menuItem, TaskDetailViewModel.CommandBase command)
        {
            if (menuItem == null) { return; }

            switch (command.Visibility)
            {
                case TaskDetailViewModel.CommandVisibility.Enabled:
                    break;
                case TaskDetailViewModel.CommandVisibility.Hidden:
                    menuItem.SetVisible(false);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Launch arguments for this activity. The Key attributes number the members in the
        /// MessagePack form, so changing them changes the serialized layout.
        /// </summary>
        public class Args
            : ActivityArgs<TaskDetailActivity>,
              IOutsider
        {
            [Key(0)]
            public TaskDetailViewModel.ISerializableData Data { get; set; } = null!;

            [Key(1)]
            public bool IsModal { get; set; }

            /// <summary>
            /// Not serialized. It identifies this screen as OutsiderType.TaskDetail for outsider
            /// handling.
            /// </summary>
            [IgnoreMember]
            OutsiderType IOutsider.OutsiderType => OutsiderType.TaskDetail;

            /// <summary>
            /// Each Create overload wraps its id in the matching SerializableData subtype, together
            /// with fromCalendar and IsModal.
            /// </summary>
            public static Args Create(ClientTaskId id, bool fromCalendar, bool isModal = false)
                => new()
                {
                    Data = new TaskDetailViewModel.SerializableData.NormalTask(id, fromCalendar),
                    IsModal = isModal
                };

            public static Args Create(ClientRoutineId id, RepeatOrder repeatOrder, bool fromCalendar, bool isModal = false)
                => new()
                {
                    Data = new TaskDetailViewModel.SerializableData.RoutineTask(id, repeatOrder, fromCalendar),
                    IsModal = isModal
                };

            public static Args Create(ClientAnomalyRoutineId id, bool fromCalendar, bool isModal = false)
                => new()
                {
                    Data = new TaskDetailViewModel.SerializableData.AnomalyTask(id, fromCalendar),
                    IsModal = isModal
                };


            /// <summary>
            /// Dispatches on the family type. Normal and Anomaly cast the raw value to their id
            /// kind, and Routine also passes RepeatOrder. Any other type throws
            /// NotSupportedException.
            /// </summary>
            public static Args Create(TaskFamilyId id, bool fromCalendar, bool isModal = false)
                => id.Type switch
                {
                    TaskFamilyType.Normal => Create(id.Value.Cast(ClientObjectId.Task), fromCalendar, isModal),
                    TaskFamilyType.Routine => Create(id.Value.Cast(ClientObjectId.Routine), id.RepeatOrder, fromCalendar, isModal),
                    TaskFamilyType.Anomaly => Create(id.Value.Cast(ClientObjectId.AnomalyRoutine), fromCalendar, isModal),
                    _ => throw new NotSupportedException($"{nameof(TaskFamilyType)} '{id.Type}' には未対応です。"),
                };

            /// <summary>
            /// Transitions to the Quit and AppPassword outsiders are answered with Ignore; every
            /// other outsider uses the base rule.
            /// </summary>
            public override OutsiderTransitionPermission CanTransitToOutsider(OutsiderTransitionArgs args)
                => args.Outsider.OutsiderType switch
                {
                    OutsiderType.Quit => OutsiderTransitionPermission.Ignore,
                    OutsiderType.AppPassword => OutsiderTransitionPermission.Ignore,
                    _ => base.CanTransitToOutsider(args),
                };
        }

        /// <summary>
        /// Immutable content for one property row. The constructor used decides whether Description
        /// or SpannableDescription is set; the other stays null. Invisible is the single instance
        /// built by the private constructor and carries no data.
        /// </summary>
        class ViewProperty
        {
            public static ViewProperty Invisible { get; } = new();

            bool Visible { get; }

            [DrawableResAttribute] int Icon { get; }

            string Description { get; }
            SpannableString SpannableDescription { get; }

            Color? Color { get; }

            public ViewProperty(
                [DrawableRes] int icon,
                string description,
                Color? color = null)
            {
                Visible = true;
                Icon = icon;
                Description = description;
                Color = color;
            }

            public ViewProperty(
                [DrawableRes] int icon,
                SpannableString description,
                Color? color = null)
            {
                Visible = true;
                Icon = icon;
                SpannableDescription = description;
                Color = color;
            }

            private ViewProperty()
            {
                Visible = false;
            }

            /// <summary>
            /// A hidden row is set to Gone and nothing else changes. A visible row resets the icon
            /// tint, uses SpannableDescription when it is set and Description otherwise, and adds a
            /// leading drawable tinted with Color when a color is given.
            /// </summary>
            public void ApplyTo(OneLineListItem view)
            {
                if (!Visible)
                {
                    view.Visibility = ViewStates.Gone;
                    return;
                }

                view.IconTintList = KnownColors.LightBlack.ToColorStateList();
                view.SetIconResource(Icon);

                if (SpannableDescription == null)
                    view.Title = Description;
                else
                    view.SetTitle(SpannableDescription);

                if (Color.HasValue)
                {
                    view.SetTitleCompoundDrawablesRelativeWithIntrinsicBounds(2131231110, 0, 0, 0);
                    view.TitleCompoundDrawableTintList = ColorStateList.ValueOf(Color.Value);
                }

                view.Visibility = ViewStates.Visible;
            }
        }

        /// <summary>
        /// Confirmation used for tasks that do not repeat. hasSubtask switches both the message and
        /// the positive button text.
        /// </summary>
        public class DirectDeleteDialog
            : OkCancelDialog
        {
            public static DirectDeleteDialog Create(Context context, bool hasSubtask)
                => Create<DirectDeleteDialog, Result>
                (
                    title: null,
                    message: context.GetString(hasSubtask ? 2131755813 : 2131755812),// 本体の削除を確認するメッセージ
                    positiveButtonTitle: context.GetString(hasSubtask ? 2131755810 : 2131755809),// 本体を削除を実行
                    negativeButtonTitle: context.GetString(2131755811)// 本体を削除をキャンセル
                );

            /// <summary>
            /// A type of its own, so RegisterOnViewResult&lt;DirectDeleteDialog.Result&gt; receives
            /// only this dialog's answer.
            /// </summary>
            public new class Result
                : OkCancelDialog<Unit>.AnonymousResult
            {
            }
        }

        public class SelectionDeleteDialog
            : DescriptableSingleChoiceItemsDialog<RoutineApplicableScope[]>
        {
            /// <summary>
            /// Offers the three delete scopes. The items array is also passed as the dialog
            /// parameter, which is what lets the result handler index it with SelectedIndex.
            /// </summary>
            public static SelectionDeleteDialog Create(Context context, UserDate startDate)
            {
                var items = new[]
                {
                    RoutineApplicableScope.All,
                    RoutineApplicableScope.After,
                    RoutineApplicableScope.Only,
                };

                var descriptionItems = items.Select(x =>
                {
                    var item = new DescriptableSingleChoiceItemsDialog.Item();
                    switch (x)
                    {
                        case RoutineApplicableScope.All:
                            item.MainText = context.GetString(2131755823);// 繰り返したすべてのタスクを削除ラベル
                            item.Description = context.GetString(2131755822);//なかったことにします
                            break;

                        case RoutineApplicableScope.After:
                            item.MainText = context.GetString(2131755826);// 今後のタスクを削除ラベル
                            item.Description = context.GetString(2131755825);
                            break;

                        case RoutineApplicableScope.Only:
                            item.MainText = context.GetString(2131755821);// この日のタスクを削除ラベル
                            // Only the Only scope uses startDate: its year string and short string
                            // are joined and put into the description template.
                            item.Description = string.Format(context.GetString(2131755820), startDate.ToYearString() + startDate.ToShortString());// [year]から始まるルーティンを設定前日で終了
                            break;

                        default:
                            throw new ArgumentOutOfRangeException(nameof(x), x, null);
                    }

                    return item;
                }).ToArray();

                // selectedIndex -1 starts the dialog with no scope chosen, and the dialog can be
                // cancelled.
                return Create<SelectionDeleteDialog, Result>
                (
                    parameter: items,
                    title: context.GetString(2131755828),// 繰り返しタスクの削除タイトル
                    message: context.GetString(2131755824),// 削除対象を選ぶメッセージ
                    cancelable: true,
                    positiveButtonTitle: context.GetString(Resource.String.delete),
                    negativeButtonTitle: context.GetString(2131755827),// 削除をキャンセルボタン
                    items: descriptionItems,
                    selectedIndex: -1
                );
            }

            /// <summary>
            /// Distinct result type so the SelectionDeleteDialog handler is routed separately from
            /// the direct delete one.
            /// </summary>
            public new class Result
                : DescriptableSingleChoiceItemsDialog<RoutineApplicableScope[]>.AnonymousResult
            {
            }
        }

        /// <summary>
        /// Row kinds for the property list. They are handled by GetViewProperty, and the order of
        /// _propertyViewTypes, not these values, sets the row order.
        /// </summary>
        enum PropertyViewType
        {
            Project = 0,
            Label = 1,
            Reminder = 2,
            Routine = 3,
            Parent = 4,
        }
    }
}
