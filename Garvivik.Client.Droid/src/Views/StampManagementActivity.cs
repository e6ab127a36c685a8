/*
 * Shows the user's stamps in a RecyclerView with one extra shop-button row at the end. It supports
 * swipe-to-delete with restore, drag reordering inside an action mode, and a loading or offline
 * state with a retry button. The activity builds the adapter once the view exists, starts loading
 * through the view model, and on each SetupView rebinds the adapter's change subscriptions and
 * follows the view model's IsReordering and State streams. The adapter turns the view model's list
 * events into RecyclerView notifications and passes delete, restore, commit and reorder requests
 * back to the view model. The nested action mode callback clears the activity's action mode fields
 * when the mode ends.
 */
using AndroidX.AppCompat.View;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains.Stamp;
using Garvivik.Shared.Linq;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Garvivik.Client.Data;
using Garvivik.Client.Droid.Infrastructures;
using ActionMode = AndroidX.AppCompat.View.ActionMode;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_stamp_management", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class StampManagementActivity
        : ViewModelActivityBase<StampManagementActivity.Args, StampManagementViewModel>
    {
        /// <summary>
        /// Carries no data, so launching the screen needs only the type.
        /// </summary>
        public class Args : ActivityArgs<StampManagementActivity>
        {
        }

        /// <summary>
        /// Created in OnViewCreated and null before that, which is why SetupView reaches it through
        /// a null-conditional call.
        /// </summary>
        private Adapter? _adapter;

        /// <summary>
        /// These properties call FindViewById on every access instead of caching the view.
        /// </summary>
        private RecyclerView RecyclerView => FindViewById<RecyclerView>(Resource.Id.recyclerView);
        private View ErrorArea => FindViewById<View>(Resource.Id.error_area);
        private Button RetryButton => FindViewById<Button>(Resource.Id.retry_button);

        protected override bool RequireApplicationStarted => true;
        protected override int LayoutResource => Resource.Layout.activity_stamp_management;
        protected override ToolbarType ToolbarType => ToolbarType.Back;

        public StampManagementActivity()
        {
            // The edit menu item only flips the view model flag; the IsReordering subscription in
            // SetupView then starts the action mode.
            RegisterMenuAction(Resource.Id.action_edit, _ =>
            {
                ViewModel.SetReordering(true);
            });
        }

        protected override StampManagementViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new StampManagementViewModel(lifecycle);

        protected override void InitializeViewModel(StampManagementViewModel viewModel, Args args)
        {
            // Not awaited: the result reaches the screen through the State stream, not through
            // this call.
            viewModel.InitializeAsync().Forget();
        }

        /// <summary>
        /// Non-null while the reordering action mode is shown; OnDestroyActionMode in the callback
        /// sets it and _actionModeCallback back to null.
        /// </summary>
        private ActionMode? _actionMode;
        private ReorderingActionModeCallback? _actionModeCallback;
        /// <summary>
        /// Handle for the progress dialog; null means no dialog is open, and the State handler
        /// relies on this to avoid opening a second one.
        /// </summary>
        private IDisposable? _loadingIndicator;

        protected override void OnViewCreated()
        {
            // Opened before the view model emits, so when State reports Initial or Loading,
            // _loadingIndicator is already set and no second dialog appears.
            ShowLoadingIndicator();

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.recyclerView);

            _adapter = new Adapter(
                ViewLifecycleOwner,
                recyclerView,
                ViewModel,
                this);
            _adapter.Setup();
            // Tapping a stamp row opens its shop detail screen; the subscription lasts until
            // LifetimeCleanable is disposed, not only until the next SetupView.
            _adapter.ItemSelected.SubscribeAsViewAction(this, item =>
            {
                var parameters = item.GetShopDetailParameters();

                var args = new StampShopDetailActivity.Args(parameters, false);
                StartActivity(args.ToIntent(this));
            }).AddTo(LifetimeCleanable);

            // The retry button reloads; the task from ReloadAsync is returned so ClickAsViewAction
            // can track it.
            RetryButton.ClickAsViewAction(this, () =>
            {
                return ViewModel.ReloadAsync();
            }, ExecutingViewState.KeepCurrent);
        }

        protected override void SetupView(StampManagementViewModel viewModel)
        {
            // SetupView can run more than once; NotifySourceUpdated swaps out the previous
            // subscriptions through its SerialDisposable instead of adding more.
            _adapter?.NotifySourceUpdated();

            viewModel.IsReordering.SubscribeWeakWithLogging(isReordering =>
            {
                if (isReordering)
                {
                    // Without this guard, a repeated true from IsReordering would start a second
                    // action mode over the first.
                    if (_actionMode == null)
                    {
                        _actionMode = StartSupportActionMode(
                            _actionModeCallback = new ReorderingActionModeCallback(
                                this,
                                viewModel));
                    }
                }
                else
                {
                    // Finishing the mode runs OnDestroyActionMode, which sets _actionMode to null.
                    // Unless the callback was told to keep reordering, it also calls
                    // SetReordering(false) and starts a reload.
                    _actionMode?.Finish();
                }
            }).AddTo(SetupViewCleanable);

            viewModel.State.SubscribeWeakWithLogging(state =>
            {
                // Initial and Loading hide both the list and the error area behind the dialog;
                // Loaded shows the list; Offline shows the error area with its retry button.
                switch (state)
                {
                    case StampManagerState.Initial:
                    case StampManagerState.Loading:
                        // The dialog may already be open from OnViewCreated or an earlier Loading
                        // state, so a new one is opened only when none is held.
                        if (_loadingIndicator == null)
                        {
                            ShowLoadingIndicator();
                        }

                        RecyclerView.Visibility = ViewStates.Invisible;
                        ErrorArea.Visibility = ViewStates.Invisible;
                        break;
                    case StampManagerState.Loaded:
                        // Dispose and then clear the handle, so a later Loading state opens a
                        // fresh dialog rather than finding a stale handle.
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;

                        RecyclerView.Visibility = ViewStates.Visible;
                        ErrorArea.Visibility = ViewStates.Invisible;
                        break;
                    case StampManagerState.Offline:
                        _loadingIndicator?.Dispose();
                        _loadingIndicator = null;

                        RecyclerView.Visibility = ViewStates.Invisible;
                        ErrorArea.Visibility = ViewStates.Visible;
                        break;
                    default:
                        // Any StampManagerState value not listed above throws here instead of
                        // leaving the views in their old state.
                        throw new ArgumentOutOfRangeException(nameof(state), state, null);
                }
            }).AddTo(SetupViewCleanable);
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_activity_with_progress, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        private void ShowLoadingIndicator()
        {
            // Overwrites any earlier handle; callers check for null first, except OnViewCreated,
            // which runs before any dialog exists.
            _loadingIndicator = ProgressIndicatorDialog.Create(ProgressIndicatorDialog.ProgressKind.Communicating)
                .Show(this);
        }

        /// <summary>
        /// Drives the reordering action mode and keeps the activity's action mode fields and the
        /// view model's reordering flag in step when the mode ends.
        /// </summary>
        public class ReorderingActionModeCallback : GarvivikActionModeCallbackBase
        {
            private readonly StampManagementActivity _activity;
            private readonly StampManagementViewModel _viewModel;

            /// <summary>
            /// When true, ending the mode leaves the view model in reordering and skips the reload;
            /// only PauseActionMode sets it.
            /// </summary>
            public bool PreserveReorderingModeOnDestroy { get; set; }

            public ReorderingActionModeCallback(
                StampManagementActivity activity,
                StampManagementViewModel viewModel)
            {
                _activity = activity;
                _viewModel = viewModel;
            }

            public override bool OnCreateActionMode(ActionMode mode, IMenu? menu)
            {
                // The mode title shows the editing label for as long as reordering lasts.
                mode.Title = _activity.GetString(Resource.String.view_stamp_management_editing_title);

                return true;
            }

            /// <summary>
            /// Returning false reports that the menu was not changed on prepare.
            /// </summary>
            public override bool OnPrepareActionMode(ActionMode mode, IMenu? menu) =>
                false;

            public override void OnDestroyActionMode(ActionMode? mode)
            {
                // A normal exit, through the close control or after IsReordering turns false,
                // leaves reordering and reloads the list from the view model.
                if (!PreserveReorderingModeOnDestroy)
                {
                    _viewModel.SetReordering(false);
                    _viewModel.ReloadAsync().Forget();
                }

                // Clearing these lets the IsReordering subscription start a new action mode the
                // next time reordering is turned on.
                _activity._actionMode = null;
                _activity._actionModeCallback = null;
            }

            /// <summary>
            /// Takes the platform ActionMode type, not the AppCompat one used by the other
            /// overrides. The flag stays set on this instance, but OnDestroyActionMode drops the
            /// activity's reference to it, so the next action mode gets a new callback.
            /// </summary>
            public void PauseActionMode(Android.Views.ActionMode? mode)
            {
                PreserveReorderingModeOnDestroy = true;
                mode?.Finish();
            }
        }

        private class Adapter
            : ItemDeletableRecyclerViewAdapter<StampManagementViewModel, StampManagementViewModel.StampItem>,
                IMultiItemReorderableAdapter<StampManagementViewModel.StampItem>
        {
            /// <summary>
            /// Stamp is used for every position inside Items; StampShop is used for the one extra
            /// row after them.
            /// </summary>
            private enum ViewType
            {
                Stamp,
                StampShop
            }

            /// <summary>
            /// Holds the current set of view-model subscriptions; assigning a new set disposes the
            /// old one.
            /// </summary>
            private readonly SerialDisposable _changedListener = new SerialDisposable();

            [NotNull]
            private readonly IViewActionInvoker _viewActionInvoker;

            private ItemTouchHelper? _reorderHelper;

            /// <summary>
            /// Read from the view model on every access, so counts and positions always reflect its
            /// current list.
            /// </summary>
            private IReadOnlyList<StampManagementViewModel.StampItem> Items => ViewModel.Item.Items;
            /// <summary>
            /// The +1 is the shop row. For example, with 3 stamps ItemCount is 4: positions 0–2 are
            /// stamps and position 3 is the shop button.
            /// </summary>
            public override int ItemCount => Items.Count + 1;

            /// <summary>
            /// Emits the item when a stamp row is tapped; the activity subscribes through
            /// ItemSelected.
            /// </summary>
            private readonly Subject<StampManagementViewModel.StampItem> _itemSelected =
                new Subject<StampManagementViewModel.StampItem>();

            public IObservable<StampManagementViewModel.StampItem> ItemSelected =>
                _itemSelected;

            public Adapter(
                [NotNull] ILifecycleOwner owner,
                [NotNull] RecyclerView recyclerView,
                [NotNull] StampManagementViewModel viewModel,
                [NotNull] IViewActionInvoker viewActionInvoker)
                : base(owner, recyclerView, viewModel)
            {
                _viewActionInvoker = viewActionInvoker;
            }

            public void Setup()
            {
                // Attaches this adapter and a vertical linear layout to the list.
                RecyclerView.SetAdapter(this);
                RecyclerView.SetLayoutManager(new LinearLayoutManager(RecyclerView.Context));

                // A row can be swiped away only if it is a stamp, in use, and not already marked
                // deleted; the shop row gives null and so cannot be swiped.
                var deleteHelper = new ItemTouchHelper(
                    new SwipeDeleteCallback(
                        RecyclerView,
                        x =>
                        {
                            var item = GetItemOrNull(x.AdapterPosition);

                            return item != null &&
                                   item.State == StampState.InUse &&
                                   !ViewModel.IsMarkedAsDeleted(item);
                        }));
                deleteHelper.AttachToRecyclerView(RecyclerView);

                // The divider style is chosen per view type: full-bleed for the shop row and none
                // for stamp rows.
                RecyclerView.AddItemDecoration(
                    new ViewTypeDividerItemDecoration<ViewType>(
                        RecyclerView.Context,
                        type => type == ViewType.StampShop
                            ? PositionDividerItemDecoration.DividerKind.FullBleed
                            : PositionDividerItemDecoration.DividerKind.None));

                // Drags are not started by long press here; the reorder-area touch handler in
                // OnCreateViewHolder starts them through this helper.
                _reorderHelper = new ItemTouchHelper(new MultiItemReorderCallback<StampManagementViewModel.StampItem>(RecyclerView));
                _reorderHelper.AttachToRecyclerView(RecyclerView);
            }

            public void NotifySourceUpdated()
            {
                // Indices from the view model are forwarded unchanged. This works because stamp
                // positions equal list indices, and the shop row always follows them at
                // Items.Count.
                _changedListener.Disposable = StableCompositeDisposable.Create(
                    ViewModel.Item.ItemsInserted.SubscribeWeakWithLogging(x =>
                    {
                        NotifyItemRangeInserted(x.Index, x.Count);
                    }),
                    ViewModel.Item.ItemsRemoved.SubscribeWeakWithLogging(x =>
                    {
                        NotifyItemRangeRemoved(x.Index, x.Count);
                    }),
                    ViewModel.Item.ItemChanged.SubscribeWeakWithLogging(x =>
                    {
                        NotifyItemChanged(x.Index);
                    }),
                    ViewModel.Item.ItemMoved.SubscribeWeakWithLogging(x =>
                    {
                        NotifyItemMoved(x.FromIndex, x.ToIndex);
                    }),
                    ViewModel.Item.ItemsReset.SubscribeWeakWithLogging(_ =>
                    {
                        NotifyDataSetChanged();
                    }));

                // A full refresh after resubscribing brings the list in line with any changes
                // missed while no listener was attached.
                NotifyDataSetChanged();
            }

            /// <summary>
            /// Any position with no item, which in practice is position Items.Count, is the shop
            /// row.
            /// </summary>
            public override int GetItemViewType(int position)
            {
                return GetItemOrNull(position) != null
                    ? (int) ViewType.Stamp
                    : (int) ViewType.StampShop;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = GetItemOrNull(position);
                // The shop row has nothing to bind; its button is wired once when the holder is
                // created.
                if (item == null)
                {
                    return;
                }

                // This cast holds because the Stamp view type is always created with a
                // StampManagementListItem holder.
                var viewHolder = (RecyclerViewViewHolder<StampManagementListItem>) holder;
                viewHolder.ItemView.Bind(item);
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var type = (ViewType) viewType;
                switch (type)
                {
                    case ViewType.Stamp:
                    {
                        var holder = RecyclerViewViewHolder.FromView(
                            this,
                            new StampManagementListItem(parent.Context));

                        // The position is read at click time because holders are reused. A holder
                        // with no position gives -1, which GetItemOrNull turns into null, so the
                        // click is ignored.
                        holder.ItemView.Click += (sender, e) =>
                        {
                            var item = GetItemOrNull(holder.AdapterPosition);
                            if (item == null)
                            {
                                return;
                            }

                            _itemSelected.OnNext(item);
                        };

                        // Any touch event on the reorder area asks the reorder helper to drag this
                        // row, as long as the row still maps to an item.
                        holder.ItemView.ReorderArea.Touch += (sender, e) =>
                        {
                            var item = GetItemOrNull(holder.AdapterPosition);
                            if (item == null)
                            {
                                return;
                            }

                            _reorderHelper?.StartDrag(holder);
                        };

                        return holder;
                    }
                    case ViewType.StampShop:
                    {
                        var holder = new RecyclerViewViewHolder(
                            this,
                            parent,
                            Resource.Layout.item_stamp_shop);
                        holder.ItemView
                            .FindById<Button>(Resource.Id.stamp_shop_button)
                            .ClickAsViewAction(_viewActionInvoker, () =>
                            {
                                // Opens the stamp shop screen using the parent view's context.
                                parent.Context.StartActivity(new StampShopActivity.Args().ToIntent(parent.Context));
                            }, ExecutingViewState.KeepCurrent);

                        return holder;
                    }
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Returns null for -1 (no adapter position) and for the shop row's index, so callers
            /// can treat both the same way.
            /// </summary>
            private StampManagementViewModel.StampItem? GetItemOrNull(int index)
            {
                if (index < 0)
                {
                    return null;
                }

                if (index >= Items.Count)
                {
                    return null;
                }

                return Items[index];
            }

            protected override Task<IReadOnlyList<ItemWithIndex<StampManagementViewModel.StampItem>>> RemoveItemsAsync(int position, int count)
            {
                // Swiping only marks the items deleted in the view model. The returned items with
                // their indices let RestoreItemsAsync put them back, and CommitRemoveItemsAsync
                // performs the real deletion.
                var removedItems = ViewModel.MarkAsDeleted(position, count);

                return Task.FromResult(removedItems);
            }

            protected override Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<StampManagementViewModel.StampItem>> removedItems)
            {
                ViewModel.UnmarkAsDeleted(removedItems);
                return Task.CompletedTask;
            }

            protected override Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<StampManagementViewModel.StampItem>> removedItems) =>
                ViewModel.CommitDeletionAsync(removedItems);

            /// <summary>
            /// The view model decides, from the touched row's position, which items take part in
            /// the drag; null means nothing can be dragged there.
            /// </summary>
            public MultiItemReorderingSelection<StampManagementViewModel.StampItem>? GetReorderingSelection(RecyclerView.ViewHolder viewHolder) =>
                ViewModel.GetReorderingSelection(viewHolder.AdapterPosition);

            /// <summary>
            /// The view model moves the selection during the drag and reports where it actually
            /// ended up, which may differ from the row under the finger.
            /// </summary>
            public Garvivik.Client.Droid.ViewModels.MultiItemReorderingResult<StampManagementViewModel.StampItem>? Reorder(MultiItemReorderingSelection<StampManagementViewModel.StampItem> selection, RecyclerView.ViewHolder to) =>
                ViewModel.MoveItemsAndGetActualTarget(selection, to.AdapterPosition);

            public Task CommitReorderAsync(MultiItemReorderingSelection<StampManagementViewModel.StampItem> selection, StampManagementViewModel.StampItem targetItem, ReorderingDirection direction)
            {
                // Nothing is saved at the end of a drag; ending it only clears the selection's
                // moving flag.
                selection.OriginalSelection.IsMoving.Value = false;
                return Task.CompletedTask;
            }

            /// <summary>
            /// A null selection means no drag was active, so there is nothing to reset.
            /// </summary>
            public void CancelReorder(MultiItemReorderingSelection<StampManagementViewModel.StampItem>? selection)
            {
                if (selection != null)
                {
                    selection.OriginalSelection.IsMoving.Value = false;
                }
            }

            public IReadOnlyList<RecyclerView.ViewHolder> GetViewHolders(IReadOnlyList<StampManagementViewModel.StampItem> items)
            {
                // Matches items by Id against the current list and keeps only holders that are on
                // screen. For example, an item missing from Items (-1) or scrolled off-screen (no
                // holder) is left out.
                return items
                    .Select(x => Items.IndexOf(x, (item, target) => item.Id == target.Id))
                    .Select(x =>
                    {
                        if (x < 0)
                        {
                            return null;
                        }

                        return RecyclerView.FindViewHolderForAdapterPosition(x);
                    })
                    .WhereNotNull()
                    .ToArray();
            }
        }
    }
}
