/*
 * Shows one task list (a project, the starred list, the week, a label or a task's subtasks),
 * hosted either in a main tab or in a task list activity, and lets the user add tasks inline, edit
 * or delete the list, and reorder it. The constructor subscribes to view model requests and
 * fragment lifecycle events, registers a handler for each dialog result, and registers each menu
 * action; a menu action usually opens a dialog, and that dialog's result handler then runs the
 * matching view model command. When the view is created, OnViewCreated builds the ViewHolder and
 * adapter and binds the creation row. SetupView runs with the prepared view model and refreshes
 * the adapter, menu, title, keyboard focus and the reordering action mode. The action mode fields
 * are shared with ReorderingActionModeCallback, which clears them when the mode ends.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using AndroidX.AppCompat.Content.Res;
using AndroidX.AppCompat.View;
using AndroidX.AppCompat.View.Menu;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.View;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Snackbar;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Notifications;
using Garvivik.Shared.Media;
using MessagePack;
using Nito.AsyncEx.Synchronous;
using ActionMode = AndroidX.AppCompat.View.ActionMode;

namespace Garvivik.Client.Droid.Views
{
    public class TaskListFragment : MainTabContentFragment<TaskListFragment.Args, TaskListViewModel>
    {
        /// <summary>
        /// MessagePack-serialized arguments: Data selects the view model's task source, and
        /// ParentType decides how Close leaves the screen.
        /// </summary>
        public new class Args : FragmentArgs<TaskListFragment>
        {
            [Key(0)]
            public TaskListViewModel.IViewSourceParameters Data { get; set; }

            [Key(1)]
            public ParentType ParentType { get; set; }

            /// <summary>
            /// Marked Obsolete with error set to true, so any direct call in code fails to compile;
            /// only the serializer can use it through reflection.
            /// </summary>
            [JetBrains.Annotations.UsedImplicitly]
            [Obsolete("シリアライザー専用です。", true)]
            public Args()
            {
            }

            private Args(TaskListViewModel.IViewSourceParameters data, ParentType parentType)
            {
                Data = data;
                ParentType = parentType;
            }

            /// <summary>
            /// Project, starred and label lists are always opened from the main tab, while the week
            /// and subtask factories take the caller's ParentType because they can also be opened
            /// from the task list activity.
            /// </summary>
            public static Args CreateByProjectId(ClientProjectId id)
                => new Args(new TaskListViewModel.ViewSourceParameters.ProjectSelected(id), ParentType.MainTab);

            public static Args CreateStarred()
                => new Args(new TaskListViewModel.ViewSourceParameters.Starred(), ParentType.MainTab);

            public static Args CreateWeek(ParentType parentType)
                => new Args(new TaskListViewModel.ViewSourceParameters.Week(), parentType);

            public static Args CreateByLabelId(ClientProjectGlobalLabelDefinitionId id)
                => new Args(new TaskListViewModel.ViewSourceParameters.LabelSelected(id), ParentType.MainTab);

            public static Args CreateSubtask(ClientTaskId rootId, ParentType parentType)
                => new Args(new TaskListViewModel.ViewSourceParameters.Subtask(rootId), parentType);
        }

        /// <summary>
        /// Looks up the views once per created view; OnViewCreated replaces it each time, so it
        /// must not be kept past the view it was built from.
        /// </summary>
        private class ViewHolder
        {
            public Android.Widget.EditText CreationText { get; }
            public Android.Widget.ImageView CreationStar { get; }
            public Android.Views.View CreationStarInteraction { get; }

            public AndroidX.RecyclerView.Widget.RecyclerView Content { get; }
            public Android.Views.View EmptyView { get; }
            public Android.Views.View EmptyArrow { get; }

            public ViewHolder(Android.Views.View rootView)
            {
                CreationText = rootView.FindById<Android.Widget.EditText>(Resource.Id.tasklist_creation_text);

                CreationStar = rootView.FindById<Android.Widget.ImageView>(Resource.Id.tasklist_creation_star);
                CreationStarInteraction = rootView.FindById<Android.Views.View>(Resource.Id.tasklist_creation_star_interaction);

                Content = rootView.FindById<AndroidX.RecyclerView.Widget.RecyclerView>(Resource.Id.tasklist_content);
                EmptyView = rootView.FindById<Android.Views.View>(Resource.Id.tasklist_empty);
                EmptyArrow = rootView.FindById<Android.Views.View>(Resource.Id.tasklist_empty_arrow);
            }
        }

        /// <summary>
        /// Single-line text dialog for renaming the starred list, prefilled with the current title;
        /// its Result is handled in the constructor through StarEditCommand.
        /// </summary>
        public class StarredListEditDialog : SingleEditableTextDialog
        {
            /// <summary>
            /// Title and hint come from string resources, and the input type is limited to plain
            /// text.
            /// </summary>
            public static StarredListEditDialog Create(IStringResourceResolver resolver, string current)
                => Create<StarredListEditDialog, Result>(resolver.Resolve(Resource.String.dialog_starredprojecttitle_title), null, resolver.Resolve(Resource.String.dialog_starredprojecttitle_hint), true, null, current, false, null, InputTypes.ClassText, null);

            public new class Result : SingleEditableTextDialog<Unit>.AnonymousResult
            {
            }
        }

        /// <summary>
        /// Drives the reordering action mode that SetupView starts when the view model reports
        /// IsReordering; ending the mode normally turns reordering off, while PauseActionMode ends
        /// it but keeps the view model in reordering.
        /// </summary>
        public class ReorderingActionModeCallback : GarvivikActionModeCallbackBase
        {
            private readonly TaskListFragment _fragment;
            private readonly TaskListViewModel _viewModel;

            public bool PreserveReorderingModeOnDestroy { get; set; }

            public ReorderingActionModeCallback(TaskListFragment fragment, TaskListViewModel viewModel)
            {
                _fragment = fragment;
                _viewModel = viewModel;
            }

            public override bool OnCreateActionMode(ActionMode mode, IMenu menu)
            {
                mode.Title = _fragment.GetString(Resource.String.tasklist_reordering_title);
                return true;
            }

            /// <summary>
            /// Returning false tells the action mode that the menu was not changed, so nothing is
            /// refreshed.
            /// </summary>
            public override bool OnPrepareActionMode(ActionMode mode, IMenu menu)
            {
                return false;
            }

            /// <summary>
            /// Clearing the fragment's fields lets a later SetupView with IsReordering true start a
            /// new action mode, because SetupView only starts one while _actionMode is null.
            /// </summary>
            public override void OnDestroyActionMode(ActionMode mode)
            {
                if (!PreserveReorderingModeOnDestroy)
                {
                    // Fire-and-forget; the action mode is already closing and does not wait for
                    // the view model.
                    _viewModel.SetReorderingAsync(false).Forget();
                }

                _fragment._actionMode = null;
                _fragment._actionModeCallback = null;
            }

            /// <summary>
            /// Called from OnMainTabDeselected. The flag is never reset, but the instance is
            /// dropped in OnDestroyActionMode and SetupView always creates a new callback. When
            /// mode is null, only the flag is set.
            /// </summary>
            public void PauseActionMode(ActionMode mode)
            {
                // 遷移のために一旦アクションモードは終了させるが、再開時に戻せるように終了させない。
                PreserveReorderingModeOnDestroy = true;
                mode?.Finish();
            }
        }

        /// <summary>
        /// Holds the subscription that dismisses the snackbar when the fragment's view is
        /// destroyed, and disposes it once the snackbar is dismissed by any route.
        /// </summary>
        private class SnackbarCallback : Snackbar.Callback
        {
            private readonly IDisposable _dismissOnDestroyViewListener;
            private bool _isDisposed;

            public SnackbarCallback(IDisposable dismissOnDestroyViewListener)
            {
                _dismissOnDestroyViewListener = dismissOnDestroyViewListener;
            }

            public override void OnDismissed(Snackbar? transientBottomBar, int e)
            {
                // Every call after the first returns here, so the subscription is disposed only
                // once.
                if (_isDisposed)
                {
                    return;
                }

                // Dispose の中からこのデリゲートが実行された場合にまた Dispose を呼ぶのを防ぐため、必ずこうしておく必要がある。
                _isDisposed = true;

                _dismissOnDestroyViewListener.Dispose();
            }
        }

        /// <summary>
        /// On a full data change notification, updates whether the empty view or the list is shown.
        /// </summary>
        private class EmptyViewObserver : RecyclerViewAdapterEmptyViewObserver
        {
            public EmptyViewObserver(RecyclerView recyclerView, View emptyView)
                : base(recyclerView, emptyView)
            {
            }

            public override void OnChanged()
            {
                UpdateEmptyViewState(true);
            }
        }

        /// <summary>
        /// Close pops the fragment for MainTab and finishes the activity for TaskListActivity.
        /// </summary>
        public enum ParentType
        {
            MainTab,
            TaskListActivity,
        }

        /// <summary>
        /// Cleared at the start of every SetupView; it is tied to LifetimeCleanable in the
        /// constructor, not to the view.
        /// </summary>
        private readonly CompositeDisposable _viewModelPreparedDisposables = new CompositeDisposable();

        private TaskListAdapter? _adapter;
        /// <summary>
        /// Static, so one tint list is shared by all instances; it is applied to the creation star
        /// only while it is not starred.
        /// </summary>
        private static readonly ColorStateList _starTint = KnownColors.LightBlack.ToColorStateList();
        private ViewHolder? _viewHolder;

        /// <summary>
        /// Set together in SetupView and cleared together by
        /// ReorderingActionModeCallback.OnDestroyActionMode; a non-null _actionMode means the
        /// reordering mode is on screen.
        /// </summary>
        private ReorderingActionModeCallback? _actionModeCallback;
        private ActionMode? _actionMode;

        /// <summary>
        /// Read again on each ListTitle emission, because OnViewCreated calls NotifyTitleUpdated.
        /// </summary>
        public override string Title => ViewModel.ListTitle.Value;
        public override bool DisplayHomeAsUp => true;
        protected override int LayoutResource => Resource.Layout.view_tasklist;
        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// These subscriptions last for the fragment's lifetime rather than its view's, so the
        /// handlers that touch views first check that the fragment is attached or that _viewHolder
        /// exists.
        /// </summary>
        public TaskListFragment()
        {
            // ライフサイクルに依存せず、View モデル用のコンテキストの存続期間内は存在し続けることの保証が必要。
            _viewModelPreparedDisposables.AddTo(LifetimeCleanable);

            ViewModel.CloseRequested
                .SubscribeWeakWithLogging(_ => Close())
                .AddTo(LifetimeCleanable);
            ViewModel.CloseKeyboardRequested
                .SubscribeWeakWithLogging(_ =>
                {
                    // RequireContext below throws when the fragment is not attached, so the
                    // request is dropped instead.
                    if (!this.IsAttached())
                    {
                        return;
                    }

                    if (_viewHolder is null)
                    {
                        return;
                    }

                    var imm = InputMethodManager.FromContext(RequireContext());
                    // Flags of default (0) hide the keyboard without extra conditions; clearing
                    // focus afterwards keeps the field from asking for it again.
                    imm.HideSoftInputFromWindow(_viewHolder.CreationText.WindowToken, default);
                    _viewHolder.CreationText.ClearFocus();
                })
                .AddTo(LifetimeCleanable);

            OnCreateAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // Without this, OnCreateOptionsMenu is not called and the list menu never
                    // appears.
                    HasOptionsMenu = true;
                })
                .AddTo(LifetimeCleanable);
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // The ViewHolder must exist before OnViewCreated, which dereferences it with
                    // the null-forgiving operator.
                    _viewHolder = new ViewHolder(View);
                    OnViewCreated();
                })
                .AddTo(LifetimeCleanable);
            OnResumeAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    if (_viewHolder is null)
                    {
                        return;
                    }

                    // Uses the main tab activity's tab top margin as bottom padding for both the
                    // list and the empty view; outside a MainTabActivity it is 0. For example, a
                    // margin of 56 pads both views by 56 at the bottom.
                    var bottomMargin = MainTabActivity?.GetTabTopMargin() ?? 0;
                    _viewHolder.Content.SetPadding(0, 0, 0, bottomMargin);
                    _viewHolder.EmptyView.SetPadding(0, 0, 0, bottomMargin);
                })
                .AddTo(LifetimeCleanable);
            OnDestroyViewAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // The two awaits run in order, so the project list reloads only after the
                    // pending deletions are committed.
                    if (MainTabActivity?.CurrentContent is ProjectListFragment f)
                    {
                        // ここは必ず TaskListFragment 側からアクセスする。ProjectList.OnDestroyView から参照すると関係性が逆転してしまうので。
                        async Task CommitDeletionAndReloadAsync()
                        {
                            await ViewModel.CommitDeletionAsync();
                            await f.ViewModel.ReloadAsync();
                        }

                        CommitDeletionAndReloadAsync().Forget();
                    }
                })
                .AddTo(LifetimeCleanable);
            // Each result handler below ignores canceled results. This one shows the returned
            // message as an in-app notification only when it is non-empty.
            RegisterOnViewResult<TaskEditResult>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                if (!string.IsNullOrEmpty(result.Message))
                {
                    GarvivikApplication.Current.GarvivikNotification.PushInfo(result.Message ?? "");
                }
            });
            RegisterOnViewResult<ProjectEditDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // The Edit command is checked again when the result arrives, so only a
                // ProjectEditCommand applies a project dialog's name and color.
                if (!(ViewModel.Commands?.Edit is TaskListViewModel.ProjectEditCommand command))
                {
                    return;
                }

                (await command.ExecuteAsync(result.Name ?? "", result.SelectedColor))
                    .DisplayMessageIfNeeded(this);
            });
            RegisterOnViewResult<ProjectLabelEditDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                if (!(ViewModel.Commands?.Edit is TaskListViewModel.LabelEditCommand command))
                {
                    return;
                }

                (await command.ExecuteAsync(result.Name ?? "", result.SelectedColor))
                    .DisplayMessageIfNeeded(this);
            });
            RegisterOnViewResult<StarredListEditDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                if (!(ViewModel.Commands?.Edit is TaskListViewModel.StarEditCommand command))
                {
                    return;
                }

                (await command.ExecuteAsync(result.Input ?? ""))
                    .DisplayMessageIfNeeded(this);
            });
            RegisterOnViewResult<ProjectDeleteDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // When Commands is null, the comparison is null against Project, which counts as
                // unequal, so this returns; past this check Commands and Delete are non-null.
                if (ViewModel.Commands?.Delete.Target != TaskListViewModel.DeleteCommand.DeleteTarget.Project)
                {
                    return;
                }

                await ViewModel.Commands.Delete.ExecuteAsync();
            });
            RegisterOnViewResult<ProjectCompleteDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // A missing Finish command makes the confirmed completion a no-op.
                if (ViewModel.Commands?.Finish is null)
                {
                    return;
                }

                await (ViewModel.Commands?.Finish.ExecuteAsync() ?? Task.CompletedTask);
            });
            RegisterOnViewResult<ProjectLabelDeleteDialog.Result>(async result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // Only a label deletion target runs Delete for the label dialog, mirroring the
                // project deletion handler.
                if (ViewModel.Commands?.Delete.Target != TaskListViewModel.DeleteCommand.DeleteTarget.Label)
                {
                    return;
                }

                await ViewModel.Commands.Delete.ExecuteAsync();
            });
            RegisterOnViewResult<PremiumLabelSecondaryAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                // Both appeal dialogs lead to the same plan guidance screen when confirmed.
                this.StartActivityIfAttached(new PlanGuidanceActivity.Args());
            });
            RegisterOnViewResult<ListRestrictionAlertAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                this.StartActivityIfAttached(new PlanGuidanceActivity.Args());
            });

            // The Up button closes the same way as a close request from the view model.
            RegisterMenuAction(
                Android.Resource.Id.Home,
                _ =>
                {
                    Close();
                });
            RegisterMenuAction(
                Resource.Id.menu_tasklist_edit,
                async _ =>
                {
                    // The dialog is chosen by the Edit command's runtime type. Project and label
                    // dialogs are prefilled with the current title and colors, the starred list
                    // gets the text dialog, and any other type does nothing.
                    switch (ViewModel.Commands?.Edit)
                    {
                        case TaskListViewModel.ProjectEditCommand projectEditCommand:
                        {
                            var colors = await projectEditCommand.GetCurrentAndUsedColorAsync();

                            await ProjectEditDialog
                                .Create(ViewModel.ListTitle.Value, colors.CurrentColor, colors.UsedColor)
                                .ShowAsync(this);
                        }
                            break;
                        case TaskListViewModel.LabelEditCommand labelEditCommand:
                        {
                            var colors = await labelEditCommand.GetCurrentAndUsedColorAsync();

                            await ProjectLabelEditDialog
                                .Create(ViewModel.ListTitle.Value, colors.CurrentColor, colors.UsedColor)
                                .ShowAsync(this);
                        }
                            break;
                        case TaskListViewModel.StarEditCommand _:
                            await StarredListEditDialog
                                .Create(this, ViewModel.ListTitle.Value)
                                .ShowAsync(this);
                            break;
                    }
                });
            // Opens only the confirmation dialog; the deletion itself runs in the matching result
            // handler after the target is checked again.
            RegisterMenuAction(
                Resource.Id.menu_tasklist_delete,
                async _ =>
                {
                    if (ViewModel.Commands?.Delete is null)
                    {
                        return;
                    }

                    switch (ViewModel.Commands.Delete.Target)
                    {
                        case TaskListViewModel.DeleteCommand.DeleteTarget.Project:
                            await ProjectDeleteDialog
                                .Create()
                                .ShowAsync(this);
                            break;
                        case TaskListViewModel.DeleteCommand.DeleteTarget.Label:
                            await ProjectLabelDeleteDialog
                                .Create()
                                .ShowAsync(this);
                            break;
                    }
                });
            RegisterMenuAction(
                Resource.Id.menu_tasklist_complete,
                _ =>
                {
                    // Always shows the dialog; whether a Finish command exists is checked only in
                    // the result handler.
                    return ProjectCompleteDialog
                        .Create()
                        .ShowAsync(this);
                });
            // Only switches the view model; the action mode itself is started by SetupView when it
            // sees IsReordering true.
            RegisterMenuAction(
                Resource.Id.menu_tasklist_reorder,
                _ => ViewModel.SetReorderingAsync(true));
        }

        /// <summary>
        /// Inflates the menu only once the view model has Commands. While reordering, edit,
        /// complete, delete and reorder are all hidden. Otherwise an item is hidden only for Hidden
        /// visibility, and any other value leaves it as inflated. Reorder is shown only when not
        /// reordering and CanSort is true.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            var menuCommands = ViewModel.Commands;
            if (!(menuCommands is null))
            {
                inflater.Inflate(Resource.Menu.menu_tasklist, menu);

                var isReordering = ViewModel.IsReordering;
                void Hook(IMenuItem menuItem, TaskListViewModel.CommandVisibility visibility)
                {
                    // FindItem returns null when the menu has no such item, so a missing item is
                    // skipped.
                    if (menuItem is null)
                    {
                        return;
                    }

                    if (isReordering)
                    {
                        menuItem.SetVisible(false);
                        return;
                    }

                    if (visibility == TaskListViewModel.CommandVisibility.Hidden)
                    {
                        menuItem.SetVisible(false);
                    }
                }

                Hook(menu.FindItem(Resource.Id.menu_tasklist_edit), menuCommands.Edit.Visibility);
                Hook(menu.FindItem(Resource.Id.menu_tasklist_complete), menuCommands.Finish.Visibility);
                Hook(menu.FindItem(Resource.Id.menu_tasklist_delete), menuCommands.Delete.Visibility);

                menu.FindItem(Resource.Id.menu_tasklist_reorder)?.SetVisible(!isReordering && ViewModel.CanSort);
            }

            // Called whether or not the list menu was inflated.
            base.OnCreateOptionsMenu(menu, inflater);
        }

        protected override TaskListViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new TaskListViewModel(this);
        }

        /// <summary>
        /// Starts loading without awaiting it; args.Data selects which tasks the view model loads.
        /// </summary>
        protected override void InitializeViewModel(TaskListViewModel viewModel, Args args)
        {
            viewModel
                .InitializeAsync(args.Data)
                .Forget();
        }

        /// <summary>
        /// Refreshes the view after the view model is prepared. It returns early when the fragment
        /// is detached, because the steps below use RequireContext and the Context.
        /// </summary>
        protected override void SetupView(TaskListViewModel viewModel, View view)
        {
            if (!this.IsAttached())
            {
                return;
            }

            _viewModelPreparedDisposables.Clear();

            _adapter?.NotifySourceUpdated();

            Activity?.InvalidateOptionsMenu();

            NotifyTitleUpdated();

            if (viewModel.HasInitialFocus)
            {
                _viewHolder!.CreationText.RequestFocus();
                // Show はフォーカスを得られないときはキーボードが開かない仕様になっている。
                InputMethodManager.FromContext(RequireContext())?.ShowSoftInput(_viewHolder.CreationText, ShowFlags.Implicit);
            }

            _viewHolder!.CreationText.Hint = viewModel.CreationTextHint;

            // Starts the action mode only if none is showing. Otherwise Finish runs the callback's
            // OnDestroyActionMode, which turns reordering off unless paused and clears both action
            // mode fields.
            if (viewModel.IsReordering)
            {
                if (_actionMode is null)
                {
                    // If the activity lookup yields null, _actionMode stays null while
                    // _actionModeCallback still holds the new callback.
                    _actionMode = Context!.GetGarvivikActivity()
                        ?.StartSupportActionMode(_actionModeCallback = new ReorderingActionModeCallback(this, viewModel));
                }
            }
            else
            {
                _actionMode?.Finish();
            }
        }

        private void OnViewCreated()
        {
            // Everything subscribed here is tied to ViewCleanable, so it ends with this view and
            // is set up again for the next one.
            _adapter = new TaskListAdapter(ViewLifecycleOwner, ViewModel, _viewHolder!.Content);
            _adapter.Setup();
            _adapter.RegisterAdapterDataObserver(new EmptyViewObserver(_viewHolder.Content, _viewHolder.EmptyView));

            OnApplyWindowInsets
                .SubscribeWeakWithLogging(insets =>
                {
                    // ボトムナビゲーションバーを生やしたときにスペースが無駄にならないようにするための調整
                    var layoutParams = (ViewGroup.MarginLayoutParams)View.FindById<View>(Resource.Id.tasklist_empty).LayoutParameters!;
                    // Pulls the empty view down by the bottom system inset; for example, an inset
                    // of 48 gives a bottom margin of -48.
                    layoutParams.BottomMargin = -insets.SystemWindowInsetBottom;
                })
                .AddTo(ViewCleanable);

            ViewModel.ListTitle
                .SubscribeWeakWithLogging(_ => { NotifyTitleUpdated(); })
                .AddTo(ViewCleanable);
            // DistinctUntilChanged redraws only when the starred state flips. Starred shows the
            // filled star with its own colors (tint null), and unstarred shows the off star tinted
            // with _starTint.
            ViewModel.IsCreationStarred
                .DistinctUntilChanged()
                .SubscribeWeakWithLogging(x =>
                {
                    _viewHolder.CreationStar.SetImageDrawable(Context.GetDrawableOrTransparent(x ? Resource.Drawable.ic_star_black_24dp : Resource.Drawable.btn_star_off_mtrl_alpha));
                    _viewHolder.CreationStar.ImageTintList = x ? null : _starTint;
                })
                .AddTo(ViewCleanable);
            _viewHolder.CreationText
                .BindTwoWay(ViewModel.CreationText)
                .AddTo(ViewCleanable);

            // Tapping an item opens its task detail screen for a result.
            _adapter.ItemSelected.SubscribeAsViewAction(this, x =>
                {
                    this.StartActivityForResult(TaskDetailActivity.Args.Create(x.Id, false, false));
                })
                .AddTo(ViewCleanable);
            _viewHolder.CreationText.TouchForget(async e =>
            {
                // Handled is set before the first await, because only synchronous changes reach
                // the touch dispatch. By default the field keeps its normal touch handling.
                e.Handled = false;

                if (e.Event?.Action != MotionEventActions.Down)
                {
                    return;
                }

                // Only a press-down is checked. In the restricted and read-only cases the touch is
                // consumed, so the field does not get it, and an appeal dialog is shown instead.
                switch (ViewModel.TaskCreationAvailability)
                {
                    case TaskListViewModel.InstantTaskCreationAvailability.Available:
                        break;
                    case TaskListViewModel.InstantTaskCreationAvailability.ProjectRestricted:
                        e.Handled = true;

                        await ListRestrictionAlertAppealDialog
                            .Create()
                            .ShowAsync(this);
                        break;
                    case TaskListViewModel.InstantTaskCreationAvailability.LabelReadOnly:
                        e.Handled = true;

                        await PremiumLabelSecondaryAppealDialog
                            .Create()
                            .ShowAsync(this);
                        break;
                }
            });
            _viewHolder.CreationText.EditorActionForget(async e =>
            {
                if (e.ActionId != ImeAction.Done)
                {
                    return;
                }

                // Only the Done action creates a task. Execution returns to the main thread before
                // the result message is shown, because that touches UI.
                var createResult = await ViewModel.CreateTaskAsync();
                await UIDispatcher.OnMainThread();

                createResult.DisplayMessageIfNeeded(this);
            });
            // Tapping the larger interaction area toggles the star shown on the creation row.
            _viewHolder.CreationStarInteraction.ClickAsViewAction(this, () => ViewModel.ToggleIsCreationStarred());
        }

        private void Close()
        {
            // Any other ParentType value leaves the screen as it is.
            switch (TypedArguments.ParentType)
            {
                case ParentType.MainTab:
                    NavigationService?.PopFragment(true);
                    break;
                case ParentType.TaskListActivity:
                    Activity?.Finish();
                    break;
            }
        }

        public override Snackbar OnCreateSnackbarForNotification(Snackbar snackbar, InAppNotificationPayload payload)
        {
            base.OnCreateSnackbarForNotification(snackbar, payload);

            // FirstOrDefaultAsync reacts to the first destroy-view event only. It yields null if
            // the stream completes first, and the filter drops that case and any snackbar whose
            // native handle is already gone.
            snackbar.AddCallback(
                new SnackbarCallback(OnDestroyViewAsObservable
                    .FirstOrDefaultAsync()
                    .Where(x => x is not null && snackbar.Handle != IntPtr.Zero) // たまにハンドルなしで呼ばれて例外が飛ぶので、勝手に防衛しておく。
                    .SubscribeWeakWithLogging(_ => snackbar.Dismiss())));

            return snackbar;
        }

        /// <summary>
        /// Pausing keeps IsReordering set in the view model, so a later SetupView can start the
        /// action mode again when this tab comes back.
        /// </summary>
        public override void OnMainTabDeselected()
        {
            // Fragment 削除時の処理のタイミングによっては TaskList 遷移先の Fragment が先に (_actionModeCallback?.OnDestroyActionMode を呼び出した後に) 削除されることがあるのでその対策として。
            // メイン ボトムタブは削除対象外。
            _actionModeCallback?.PauseActionMode(_actionMode);
        }

        public override void OnMainTabReselected()
        {
            // 現在のアクティビティの直下にある TaskList を Pop する。
            NavigationService?.PopFragment(true);
        }

        public override void OnMainAction()
        {
            // Applies the same availability checks as touching the creation text. A restricted
            // list shows its appeal dialog without waiting for it and stops here.
            switch (ViewModel.TaskCreationAvailability)
            {
                case TaskListViewModel.InstantTaskCreationAvailability.Available:
                    break;
                case TaskListViewModel.InstantTaskCreationAvailability.ProjectRestricted:
                    ListRestrictionAlertAppealDialog
                        .Create()
                        .ShowAsync(this)
                        .Forget();
                    return;
                case TaskListViewModel.InstantTaskCreationAvailability.LabelReadOnly:
                    PremiumLabelSecondaryAppealDialog
                        .Create()
                        .ShowAsync(this)
                        .Forget();
                    return;
            }

            // Proceeds only with a NewCommand whose visibility is Enabled, and then opens the task
            // edit screen for a result with data prepared by the command.
            if (!(ViewModel.Commands?.New is TaskListViewModel.NewCommand command) ||
                command.Visibility != TaskListViewModel.CommandVisibility.Enabled)
            {
                return;
            }

            var editViewModelPreparation = command.ToEditData();
            this.StartActivityForResult(TaskEditActivity.Args.Create(editViewModelPreparation));
        }
    }
}
