/*
 * Shows an Android screen that lists schedule templates plus an "add new" row, and lets the user
 * open a template for editing, swipe one away to delete it, or drag rows into a new order. The
 * activity creates the view model and starts its asynchronous initialization. `OnViewCreated` then
 * builds an adapter that reads the view model's `Items` directly and reports taps through an
 * observable. The activity answers taps by opening the editor or, when the view model disallows
 * it, a premium appeal dialog whose non-canceled result opens plan guidance. Reordering is a
 * view-model flag: the menu turns it on, `SetupView` starts or finishes an action mode to match,
 * and destroying that mode turns the flag off again.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Garvivik.Client.Droid.Views.Controls;

namespace Garvivik.Client.Droid.Views
{
    [Activity(Label = "@string/view_miscellaneous_schedule_template_management", ScreenOrientation = ScreenOrientation.Portrait)]
    [UsedImplicitly]
    public class ScheduleTemplateManagementActivity : ViewModelActivityBase<ScheduleTemplateManagementActivity.Args, ScheduleTemplateManagementViewModel>
    {
        /// <summary>
        /// Created in `OnViewCreated`, so it is null before the view exists.
        /// </summary>
        private Adapter? _adapter;

        /// <summary>
        /// Non-null only while the reordering action mode is shown. `SetupView` tests it to avoid
        /// starting a second mode, and the callback resets it to null when the mode is destroyed.
        /// </summary>
        private AndroidX.AppCompat.View.ActionMode? _actionMode;

        /// <summary>
        /// Set together with `_actionMode` when the mode starts and cleared with it on destroy.
        /// </summary>
        private ReorderingActionModeCallback? _actionModeCallback;

        public class Args : ActivityArgs<ScheduleTemplateManagementActivity>
        {
        }

        /// <summary>
        /// Looked up on every access rather than cached; the `!` asserts that the layout always
        /// contains this view.
        /// </summary>
        private RecyclerView RecyclerView => FindViewById<RecyclerView>(Resource.Id.recycler_view)!;

        protected override bool RequireApplicationStarted => true;

        protected override int LayoutResource => Resource.Layout.activity_schedule_template_management;

        protected override ToolbarType ToolbarType => ToolbarType.Back;

        public ScheduleTemplateManagementActivity()
        {
            // Both appeal dialogs lead to the same place: any result that is not a cancel opens
            // plan guidance.
            RegisterOnViewResult<PremiumScheduleTemplateEditingAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            });

            RegisterOnViewResult<PremiumScheduleTemplateCreatingAppealDialog.Result>(result =>
            {
                if (result.IsCanceled)
                {
                    return;
                }

                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            });

            // Turns on reordering and reloads the list. `OnCreateOptionsMenu` hides this item
            // while reordering is on, so it cannot be chosen twice in a row.
            RegisterMenuAction(Resource.Id.schedule_template_reorder, _ =>
            {
                ViewModel.SetReordering(true);
                ViewModel.ReloadAsync().Forget();
            });
        }

        public override bool OnCreateOptionsMenu(IMenu? menu)
        {
            MenuInflater.Inflate(Resource.Menu.fragment_schedule_template_management, menu);
            // `menu` may be null, so the lookup is null-conditional and the inflate is left to
            // handle null itself.
            menu?.FindItem(Resource.Id.schedule_template_reorder)?.SetVisible(!ViewModel.IsReordering);
            return base.OnCreateOptionsMenu(menu);
        }

        protected override ScheduleTemplateManagementViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new ScheduleTemplateManagementViewModel(this);
        }

        protected override void InitializeViewModel(ScheduleTemplateManagementViewModel viewModel, Args args)
        {
            // Fire-and-forget, so the list is empty until the view model finishes loading.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            _adapter = new Adapter(ViewLifecycleOwner, RecyclerView, ViewModel);
            _adapter.SetupWithRecyclerView();

            // The subscription is disposed with `LifetimeCleanable`. A template that is not
            // available opens the editing appeal instead of the editor. The add-new row opens the
            // editor with a null `Id` only when `CanCreateNew` allows it.
            _adapter.ItemSelected.SubscribeAsViewAction(this, async x =>
            {
                switch (x)
                {
                    case ScheduleTemplateManagementViewModel.ListItem.Template item:
                        if (item.Data.IsAvailable())
                        {
                            StartActivity(new ScheduleTemplateEditActivity.Args { Id = item.Data.Id }.ToIntent(this));
                        }
                        else
                        {
                            await PremiumScheduleTemplateEditingAppealDialog.Create(this).ShowAsync(this);
                        }
                        break;
                    case ScheduleTemplateManagementViewModel.ListItem.AddNew:
                        if (ViewModel.CanCreateNew())
                        {
                            StartActivity(new ScheduleTemplateEditActivity.Args { Id = null }.ToIntent(this));
                        }
                        else
                        {
                            await PremiumScheduleTemplateCreatingAppealDialog.Create().ShowAsync(this);
                        }
                        break;
                }
            }).AddTo(LifetimeCleanable);
        }

        protected override void SetupView(ScheduleTemplateManagementViewModel viewModel)
        {
            // Rebuilds the options menu so the reorder item's visibility follows the current
            // `IsReordering`.
            InvalidateOptionsMenu();

            if (viewModel.IsReordering)
            {
                // `SetupView` can run many times while reordering, so a mode is only started when
                // none is active.
                if (_actionMode == null)
                {
                    _actionMode = StartSupportActionMode(_actionModeCallback = new ReorderingActionModeCallback(this, viewModel));
                }
            }
            else
            {
                // Finishing calls the callback's `OnDestroyActionMode`, which also clears
                // `_actionMode`. When the mode was not paused, that destroy sets reordering to
                // false and reloads.
                _actionMode?.Finish();
            }
        }

        public class ReorderingActionModeCallback : GarvivikActionModeCallbackBase
        {
            private readonly ScheduleTemplateManagementActivity _activity;

            private readonly ScheduleTemplateManagementViewModel _viewModel;

            /// <summary>
            /// When true, destroying the action mode leaves the view model's reordering flag
            /// untouched. It starts false, so a user-dismissed mode ends reordering.
            /// </summary>
            public bool PreserveReorderingModeOnDestroy { get; set; }

            public ReorderingActionModeCallback(ScheduleTemplateManagementActivity activity, ScheduleTemplateManagementViewModel viewModel)
            {
                _activity = activity;
                _viewModel = viewModel;
            }

            public override bool OnCreateActionMode(AndroidX.AppCompat.View.ActionMode? mode, IMenu? menu)
            {
                mode!.Title = _activity.GetString(Resource.String.action_mode_reordering);
                return true;
            }

            public override bool OnPrepareActionMode(AndroidX.AppCompat.View.ActionMode? mode, IMenu? menu)
            {
                // Returns false because nothing in the mode's menu needs to change.
                return false;
            }

            public override void OnDestroyActionMode(AndroidX.AppCompat.View.ActionMode? mode)
            {
                if (!PreserveReorderingModeOnDestroy)
                {
                    _viewModel.SetReordering(false);
                    _viewModel.ReloadAsync().Forget();
                }
                // Clears the activity's references so the next `SetupView` with reordering on can
                // start a fresh mode.
                _activity._actionMode = null;
                _activity._actionModeCallback = null;
            }

            public void PauseActionMode(AndroidX.AppCompat.View.ActionMode? mode)
            {
                // Set before `Finish` so that the destroy callback, which runs as the mode
                // finishes, sees it and keeps reordering on.
                PreserveReorderingModeOnDestroy = true;
                mode?.Finish();
            }
        }

        /// <summary>
        /// Binds `ViewModel.Items` to the recycler view. Swipe-to-delete, with undo through the
        /// base class's remove, restore and commit steps, and drag reordering through
        /// `ISimpleReorderableAdapter` are both attached to the same view.
        /// </summary>
        private class Adapter : ItemDeletableRecyclerViewAdapter<ScheduleTemplateManagementViewModel, ScheduleTemplateManagementViewModel.ListItem>, ISimpleReorderableAdapter
        {
            private ItemTouchHelper? _reorderHelper;

            /// <summary>
            /// Re-read from the view model on each access, so counts and positions always reflect
            /// its current list.
            /// </summary>
            private IReadOnlyList<ScheduleTemplateManagementViewModel.ListItem> Items => ViewModel.Items;

            public override int ItemCount => Items.Count;

            public IObservable<ScheduleTemplateManagementViewModel.ListItem> ItemSelected => _itemSelected;

            /// <summary>
            /// Emits the list item at the clicked row's current position.
            /// </summary>
            private readonly Subject<ScheduleTemplateManagementViewModel.ListItem> _itemSelected = new Subject<ScheduleTemplateManagementViewModel.ListItem>();

            public Adapter([NotNull] ILifecycleOwner owner, [NotNull] RecyclerView recyclerView, [NotNull] ScheduleTemplateManagementViewModel viewModel) : base(owner, recyclerView, viewModel)
            {
            }

            public void SetupWithRecyclerView()
            {
                var layoutManager = new LinearLayoutManager(RecyclerView.Context, LinearLayoutManager.Vertical, false);
                RecyclerView.SetLayoutManager(layoutManager);
                RecyclerView.SetAdapter(this);

                // A row can be swiped only when reordering is off, its position is valid, and it
                // is a `Template` that `CanDelete` accepts; the add-new row can never be swiped.
                // `AdapterPosition` is negative when the holder has no current position, for
                // example during a pending layout.
                var swipeDeleteHelper = new ItemTouchHelper(new SwipeDeleteCallback(RecyclerView, holder =>
                {
                    if (ViewModel.IsReordering)
                    {
                        return false;
                    }
                    if (holder.AdapterPosition < 0)
                    {
                        return false;
                    }
                    if (holder.AdapterPosition >= Items.Count)
                    {
                        return false;
                    }

                    var item = Items[holder.AdapterPosition];
                    return item is ScheduleTemplateManagementViewModel.ListItem.Template template && ViewModel.CanDelete(template);
                }));
                swipeDeleteHelper.AttachToRecyclerView(RecyclerView);

                // Drags are started only from `ReorderArea` touches in `OnCreateViewHolder`, not
                // by the helper on its own.
                _reorderHelper = new ItemTouchHelper(new SimpleReorderCallback { });
                _reorderHelper.AttachToRecyclerView(RecyclerView);
            }

            public override int GetItemViewType(int position)
            {
                // The enum value is cast to `int` here and cast back in `OnCreateViewHolder`, so
                // the two must use the same enum.
                return (int)Items[position].ViewType;
            }

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                switch (Items[position])
                {
                    case ScheduleTemplateManagementViewModel.ListItem.Template item:
                        {
                            var listItem = (ScheduleTemplateListItem)holder.ItemView;
                            listItem.Bind(item);

                            // Unavailable templates are dimmed using the disabled alpha from
                            // resources; available ones are fully opaque.
                            listItem.ContainerView.Alpha = item.Data.IsAvailable() ? 1 : AndroidX.Core.Content.Resources.ResourcesCompat.GetFloat(listItem.Context!.Resources, Resource.Dimension.alpha_disabled_float);

                            // In reordering mode the row ignores taps and only the drag handle is
                            // clickable and visible; otherwise the reverse holds.
                            listItem.Clickable = !ViewModel.IsReordering;

                            listItem.ReorderArea.Clickable = ViewModel.IsReordering;
                            listItem.ReorderArea.Visibility = ViewModel.IsReordering.ToViewState();
                        }
                        break;
                    case ScheduleTemplateManagementViewModel.ListItem.AddNew a:
                        {
                            var listItem = (OneLineListItem)holder.ItemView;
                            listItem.Title = a.Title;
                            listItem.SetIconResource(Resource.Drawable.ic_add_24);
                            listItem.Activated = true;
                        }
                        break;
                }
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemViewType = (ScheduleTemplateManagementViewModel.ListItem.ItemViewType)viewType;

                switch (itemViewType)
                {
                    case ScheduleTemplateManagementViewModel.ListItem.ItemViewType.Item:
                        {
                            var item = new ScheduleTemplateListItem(parent.Context!);
                            var viewHolder = RecyclerViewViewHolder.FromView(this, item);

                            // The position is read at click time, not bind time, because removals
                            // and moves shift rows after binding. Out-of-range or negative
                            // positions are ignored.
                            item.Click += (_, __) =>
                            {
                                if (ViewModel.IsReordering)
                                {
                                    return;
                                }
                                var position = viewHolder.AdapterPosition;
                                if (position < 0 || position >= ViewModel.Items.Count)
                                {
                                    return;
                                }
                                _itemSelected.OnNext(ViewModel.Items[position]);
                            };

                            // Touching the handle starts a drag only while reordering. The helper
                            // is null until `SetupWithRecyclerView` runs.
                            item.ReorderArea.Touch += (_, __) =>
                            {
                                if (!ViewModel.IsReordering)
                                {
                                    return;
                                }
                                _reorderHelper?.StartDrag(viewHolder);
                            };
                            return viewHolder;
                        }
                    case ScheduleTemplateManagementViewModel.ListItem.ItemViewType.AddNew:
                        {
                            var item = new OneLineListItem(parent.Context!);
                            var viewHolder = RecyclerViewViewHolder.FromView(this, item);

                            // The add-new row emits on click regardless of reordering, unlike
                            // template rows.
                            item.Click += (_, __) =>
                            {
                                var position = viewHolder.AdapterPosition;
                                if (position < 0 || position >= ViewModel.Items.Count)
                                {
                                    return;
                                }
                                _itemSelected.OnNext(ViewModel.Items[position]);
                            };
                            return viewHolder;
                        }
                    default:
                        // Only the two view types produced by `GetItemViewType` are expected here.
                        throw new ArgumentOutOfRangeException();
                }
            }

            protected override Task<IReadOnlyList<ItemWithIndex<ScheduleTemplateManagementViewModel.ListItem>>> RemoveItemsAsync(int position, int count)
            {
                // The items are captured before `MarkAsDeleted` changes the list. The removal of
                // `count` rows at `position` is announced, then each index the view model reports
                // as updated is refreshed. For example, removing one row at 2 notifies removal of
                // range (2, 1).
                var removedItems = Items.Skip(position).Take(count).ToArray();
                var result = ViewModel.MarkAsDeleted(removedItems);

                NotifyItemRangeRemoved(position, count);
                foreach (var index in result.UpdatedIndex)
                {
                    NotifyItemChanged(index);
                }

                return Task.FromResult<IReadOnlyList<ItemWithIndex<ScheduleTemplateManagementViewModel.ListItem>>>(removedItems.WithIndex().ToArray());
            }

            protected override Task RestoreItemsAsync(IReadOnlyList<ItemWithIndex<ScheduleTemplateManagementViewModel.ListItem>> removedItems)
            {
                // Restores the items in the view model, then announces the inserted indices before
                // the updated ones, both as reported by the view model.
                var result = ViewModel.UnmarkAsDeleted(removedItems.Select(x => x.Item));

                foreach (var index in result.InsertedIndex)
                {
                    NotifyItemInserted(index);
                }

                foreach (var index in result.UpdatedIndex)
                {
                    NotifyItemChanged(index);
                }

                return Task.CompletedTask;
            }

            protected override Task CommitRemoveItemsAsync(IReadOnlyList<ItemWithIndex<ScheduleTemplateManagementViewModel.ListItem>> removedItems)
            {
                // Makes the deletion permanent once the undo chance has passed. The returned task
                // is the view model's own.
                return ViewModel.CommitDeletionAsync(removedItems.Select(x => x.Item));
            }

            public bool Reorder(RecyclerView.ViewHolder from, RecyclerView.ViewHolder to)
            {
                var fromIndex = from.AdapterPosition;
                var toIndex = to.AdapterPosition;
                // The view model decides whether the move is valid; on false nothing is notified.
                // On success the recycler view is told of the move, and the new order is persisted
                // without waiting for it to finish.
                if (!ViewModel.MoveItem(fromIndex, toIndex))
                {
                    return false;
                }

                NotifyItemMoved(fromIndex, toIndex);
                ViewModel.CommitMove(fromIndex, toIndex).Forget();

                return true;
            }
        }
    }
}
