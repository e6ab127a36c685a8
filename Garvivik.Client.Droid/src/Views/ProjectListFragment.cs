/*
 * Shows the to-do tab's list of starred tasks, this week's tasks, projects, restricted projects
 * and labels in a RecyclerView, and turns taps on its rows into navigation, dialogs or creation
 * requests. The constructor wires everything through lifecycle observables. When the view is
 * created it builds a fresh adapter and subscribes to that adapter's selection streams. Dialog
 * results registered with RegisterOnViewResult call back into the view model to create projects or
 * labels and then reload. SetupView hands the view model's current item snapshot to the adapter,
 * which diffs it against the previous snapshot with DiffUtil before notifying the list. The nested
 * adapter maps each position to a view type plus optional project or label info, and binds either
 * a header holder or a one-line row with a count.
 */
using System;
using System.Reactive;
using System.Reactive.Subjects;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using static Garvivik.Client.Logics.Procedures.ToDo.ProjectList;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// The generic arguments tie this fragment to its Args type and to ProjectListViewModel.
    /// CreateViewModel, InitializeViewModel and SetupView below are the overrides the base class
    /// calls with those types.
    /// </summary>
    public class ProjectListFragment : MainTabContentFragment<ProjectListFragment.Args, ProjectListViewModel>
    {
        /// <summary>
        /// Builds the fragment through Args.CreateFragment, the same route this file uses when it
        /// pushes TaskListFragment instances.
        /// </summary>
        public static ProjectListFragment CreateInstance(Args args)
        {
            return args.CreateFragment();
        }

        public override string Title => "";

        protected override int LayoutResource => Resource.Layout.fragment_project_list;
        protected override bool RequireApplicationStarted => true;

        /// <summary>
        /// A new adapter is assigned each time the view is created. It stays null before that,
        /// which is why SetupView reaches it through a null-conditional call.
        /// </summary>
        private Adapter _adapter;

        /// <summary>
        /// Every subscription and result handler is registered once per fragment instance. Those
        /// added to LifetimeCleanable belong to the fragment as a whole. The adapter subscriptions
        /// made inside the view-created handler go to ViewCleanable, so each view's adapter streams
        /// are held apart from the fragment-lifetime ones.
        /// </summary>
        public ProjectListFragment()
        {
            OnCreateAsObservable
                .SubscribeWeakWithLogging(_ =>
                {
                    // Setting HasOptionsMenu is what makes Android call OnCreateOptionsMenu for
                    // this fragment, so the search item below depends on it.
                    HasOptionsMenu = true;
                })
                .AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(args =>
                {
                    // RequireContext throws when the fragment is not attached, so the whole setup
                    // is skipped in that case rather than failing partway through.
                    if (!ViewHelper.IsAttached(this)) return;

                    var recyclerView = args.View.FindById<RecyclerView>(Resource.Id.list);
                    // A LinearLayoutManager lays the rows out as a single vertical column.
                    recyclerView.SetLayoutManager(new LinearLayoutManager(RequireContext()));

                    // The new adapter starts from Items.Default, so it shows that default content
                    // until SetupView passes in the view model's items.
                    _adapter = new Adapter(ViewLifecycleOwner);

                    recyclerView.SetAdapter(_adapter);

                    // Each selection stream is consumed through SubscribeAsViewAction. The
                    // navigation handlers push a TaskListFragment for the chosen filter, and they
                    // do nothing when NavigationService is null.
                    _adapter.StarredSelected
                        .SubscribeAsViewAction(this, _ =>
                        {
                            NavigationService?.PushFragment(TaskListFragment.Args.CreateStarred().CreateFragment(), true);
                        })
                        .AddTo(ViewCleanable);

                    _adapter.ThisWeekSelected
                        .SubscribeAsViewAction(this, _ =>
                        {
                            NavigationService?.PushFragment(TaskListFragment.Args.CreateWeek(TaskListFragment.ParentType.MainTab).CreateFragment(), true);
                        })
                        .AddTo(ViewCleanable);

                    // The help dialog's outcome is not handled here. It arrives in the
                    // ListRestrictionHelpAppealDialog.Result handler below, which opens
                    // PlanGuidanceActivity unless the dialog was canceled.
                    _adapter.RestrictedProjectHeaderSelected
                        .SubscribeAsViewAction(this, async _ => await ListRestrictionHelpAppealDialog.Create().ShowAsync(this))
                        .AddTo(ViewCleanable);

                    _adapter.CreateProjectSelected
                        .SubscribeAsViewAction(this, async _ =>
                        {
                            // If the view model refuses project creation, the premium appeal
                            // dialog is shown instead and the creation dialog never opens. The
                            // appeal's result is handled by the
                            // PremiumListRestrictionAppealDialog.Result handler.
                            if (!ViewModel.CanCreateProject())
                            {
                                await PremiumListRestrictionAppealDialog.Create().ShowAsync(this);
                                return;
                            }

                            // The creation dialog is seeded with a default color and the colors
                            // already in use. The project itself is only created later, when the
                            // ProjectCreationDialog.Result handler receives the dialog's answer.
                            var (defaultColor, usedColors) = await ViewModel.GetSelectedAndUsedColorAsync();
                            await ProjectCreationDialog.Create(defaultColor, usedColors).ShowAsync(this);
                        })
                        .AddTo(ViewCleanable);

                    _adapter.CreateLabelSelected
                        .SubscribeAsViewAction(this, async _ =>
                        {
                            // Mirrors the project flow for labels: a refusal shows the label
                            // appeal dialog, and its result leads to PlanGuidanceActivity through
                            // the PremiumLabelAppealDialog.Result handler.
                            if (!ViewModel.CanCreateLabel())
                            {
                                await PremiumLabelAppealDialog.Create().ShowAsync(this);
                                return;
                            }

                            // Unlike the project flow, the label colors are fetched synchronously.
                            // Creation again happens only in the ProjectLabelCreationDialog.Result
                            // handler.
                            var (defaultColor, lastChangedColor) = ViewModel.GetLabelColorForCreation();
                            await ProjectLabelCreationDialog.Create(defaultColor, lastChangedColor).ShowAsync(this);
                        })
                        .AddTo(ViewCleanable);

                    _adapter.ProjectSelected
                        .SubscribeAsViewAction(this, x =>
                        {
                            // The Inbox, Project and RestrictedProject rows all emit ProjectInfo
                            // into this stream, so all three kinds open a task list filtered by
                            // project id.
                            NavigationService?.PushFragment(TaskListFragment.Args.CreateByProjectId(x.Project.ProjectId).CreateFragment(), true);
                        })
                        .AddTo(ViewCleanable);

                    _adapter.LabelSelected
                        .SubscribeAsViewAction(this, x =>
                        {
                            // Label rows open a task list filtered by the label definition's id.
                            NavigationService?.PushFragment(TaskListFragment.Args.CreateByLabelId(x.LabelDefinition.ProjectGlobalLabelDefinitionId).CreateFragment(), true);
                        })
                        .AddTo(ViewCleanable);
                })
                .AddTo(LifetimeCleanable);

            OnResumeAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    // This handler runs on every resume and reads View directly, so it expects the
                    // view to exist at that point.
                    var recyclerView = View.FindById<RecyclerView>(Resource.Id.list);

                    // #603
                    // RecyclerViewをスクロールする際に、追加済みの FAB+ がスクロールアウトされてしまうので
                    // NavigationBarの分だけ下部にpaddingを追加しておく
                    var tabHeight = MainTabActivity?.GetTabTopMargin() ?? 0;
                    // SetPadding replaces all four sides, so any left, top or right padding set by
                    // the layout becomes 0. For example, a tab margin of 56 gives the list 56 px
                    // of bottom padding. When MainTabActivity is null, the bottom padding is 0.
                    recyclerView.SetPadding(0, 0, 0, tabHeight);
                })
                .AddTo(LifetimeCleanable);

            // A canceled result does nothing, and a null or empty message is not shown. Only a
            // non-empty message becomes an info notification.
            RegisterOnViewResult<TaskEditResult>(result =>
            {
                if (result.IsCanceled) return;

                if (!string.IsNullOrEmpty(result.Message))
                {
                    GarvivikApplication.Current.GarvivikNotification.PushInfo(result.Message);
                }
            });

            // A null name is replaced with an empty string before creation. The list is reloaded
            // only when creation succeeds; on failure, DisplayMessageIfNeeded is left to report
            // the outcome.
            RegisterOnViewResult<ProjectCreationDialog.Result>(async result =>
            {
                if (result.IsCanceled) return;

                var createResult = await ViewModel.CreateProjectAsync(result.Name ?? "", result.SelectedColor);
                // Execution returns to the main thread after the awaited creation, before the
                // result message is shown on screen.
                await UIDispatcher.OnMainThread();
                createResult.DisplayMessageIfNeeded(this);
                if (createResult.IsSucceeded)
                {
                    await ViewModel.ReloadAsync();
                }
            });

            // This is the same sequence as project creation: default a null name to an empty
            // string, create the label, return to the main thread, show any message, and reload
            // only on success.
            RegisterOnViewResult<ProjectLabelCreationDialog.Result>(async result =>
            {
                if (result.IsCanceled) return;

                var createResult = await ViewModel.CreateProjectLabelAsync(result.Name ?? "", result.SelectedColor);
                await UIDispatcher.OnMainThread();
                createResult.DisplayMessageIfNeeded(this);
                if (createResult.IsSucceeded)
                {
                    await ViewModel.ReloadAsync();
                }
            });

            // The three appeal-dialog handlers behave the same way: a non-canceled result opens
            // PlanGuidanceActivity with empty args, and StartActivityIfAttached skips the launch
            // when the fragment is detached.
            RegisterOnViewResult<PremiumLabelAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                ViewHelper.StartActivityIfAttached<PlanGuidanceActivity>(this, new PlanGuidanceActivity.Args());
            });

            RegisterOnViewResult<PremiumListRestrictionAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                ViewHelper.StartActivityIfAttached<PlanGuidanceActivity>(this, new PlanGuidanceActivity.Args());
            });

            RegisterOnViewResult<ListRestrictionHelpAppealDialog.Result>(result =>
            {
                if (result.IsCanceled) return;

                ViewHelper.StartActivityIfAttached<PlanGuidanceActivity>(this, new PlanGuidanceActivity.Args());
            });

            // The search menu item opens TaskSearchActivity. The attach check comes first because
            // RequireActivity and RequireContext throw on a detached fragment.
            RegisterMenuAction(Resource.Id.search, _ =>
            {
                if (!ViewHelper.IsAttached(this)) return;

                var args = new TaskSearchActivity.Args();
                RequireActivity().StartActivity(args.ToIntent(RequireContext()));
                // OverridePendingTransition must follow StartActivity immediately to apply to that
                // transition. Here the search screen enters with the modal animation while the
                // current screen holds.
                RequireActivity().OverridePendingTransition(Resource.Animation.modal_enter_anim, Resource.Animation.hold_anim);
            });
        }

        /// <summary>
        /// Inflates the search menu and registers this fragment through IMenuHelper for action-view
        /// selection. It then sets the hint only when the search item's action view is a SearchBox;
        /// a missing or different action view keeps its existing hint.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.search, menu);
            IMenuHelper.SetActionViewItemSelected(menu, this);

            var searchItem = menu.FindItem(Resource.Id.search);
            if (searchItem?.ActionView is SearchBox searchBox)
            {
                searchBox.Hint = GetString(Resource.String.todo_filter_keyword_hint);
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        /// <summary>
        /// Marks this fragment as an initial content fragment of the main tab.
        /// </summary>
        public class Args : Infrastructures.FragmentArgs<ProjectListFragment>, Infrastructures.IInitialContentFragmentArgs
        {
            [IgnoreMember]
            public MainTabContentKind ContentKind => MainTabContentKind.ToDo;
        }

        protected override ProjectListViewModel CreateViewModel(Droid.Infrastructures.IViewStateLifecycle lifecycle)
        {
            // The view model is constructed with this fragment; the lifecycle parameter is not
            // passed on.
            return new ProjectListViewModel(this);
        }

        protected override void InitializeViewModel(ProjectListViewModel viewModel, Args args)
        {
            // InitializeAsync is started without being awaited, so this method returns before
            // initialization finishes.
            viewModel.InitializeAsync().Forget();
        }

        protected override void SetupView(ProjectListViewModel viewModel, View view)
        {
            // Before the view exists _adapter is null, and this call does nothing. Otherwise the
            // adapter diffs the given items against the ones it already shows.
            _adapter?.UpdateItems(viewModel.ProjectListItems);
        }

        public override void OnMainTabReselected()
        {
            // Reselecting the tab smooth-scrolls back to the first row. This relies on the view
            // being present.
            var recyclerView = View.FindById<RecyclerView>(Resource.Id.list);
            recyclerView.SmoothScrollToPosition(0);
        }

        public override void OnMainAction()
        {
            // The main action opens the task editor for a new task. Nothing opens when the
            // fragment is detached.
            ViewHelper.StartActivityIfAttached(this, TaskEditActivity.Args.Create(new TaskEditViewModel.EditorParameters.NewTask()));
        }

        /// <summary>
        /// Converts a ProjectListViewModel.Items snapshot into rows. It keeps one current snapshot,
        /// looks up each position's view type plus its project or label through
        /// GetItemFromPosition, and reports taps through one subject per kind of row.
        /// </summary>
        private class Adapter : CleanableRecyclerViewAdapter
        {
            /// <summary>
            /// Each subject is exposed only as an IObservable, so the fragment can subscribe but
            /// only the adapter's click handlers can emit. The unit-valued streams carry no data
            /// because their rows are fixed.
            /// </summary>
            private readonly Subject<Unit> _starredSelected = new Subject<Unit>();
            public IObservable<Unit> StarredSelected => _starredSelected;

            private readonly Subject<Unit> _thisWeekSelected = new Subject<Unit>();
            public IObservable<Unit> ThisWeekSelected => _thisWeekSelected;
            
            private readonly Subject<Unit> _restrictedProjectHeaderSelected = new Subject<Unit>();
            public IObservable<Unit> RestrictedProjectHeaderSelected => _restrictedProjectHeaderSelected;
            
            private readonly Subject<Unit> _createProjectSelected = new Subject<Unit>();
            public IObservable<Unit> CreateProjectSelected => _createProjectSelected;
            
            private readonly Subject<Unit> _createLabelSelected = new Subject<Unit>();
            public IObservable<Unit> CreateLabelSelected => _createLabelSelected;
            
            private readonly Subject<ProjectInfo> _projectSelected = new Subject<ProjectInfo>();
            public IObservable<ProjectInfo> ProjectSelected => _projectSelected;
            
            private readonly Subject<ProjectLabelInfo> _labelSelected = new Subject<ProjectLabelInfo>();
            public IObservable<ProjectLabelInfo> LabelSelected => _labelSelected;

            /// <summary>
            /// Starting from Items.Default means ItemCount and the first diff always have a valid
            /// old snapshot.
            /// </summary>
            private ProjectListViewModel.Items _items = ProjectListViewModel.Items.Default;

            public Adapter(ILifecycleOwner owner) : base(owner)
            {
            }

            /// <summary>
            /// The row count comes straight from the current snapshot, so it changes only when
            /// UpdateItems replaces _items.
            /// </summary>
            public override int ItemCount => _items.ItemCount;

            /// <summary>
            /// Replaces the snapshot and reports the changes as granular notifications instead of a
            /// full refresh.
            /// </summary>
            public void UpdateItems(ProjectListViewModel.Items items)
            {
                // The diff must be computed while _items still holds the old snapshot. Both
                // snapshots are handed to DiffCallback.
                var diffResult = DiffUtil.CalculateDiff(new DiffCallback(ref _items, ref items));
                // _items is swapped before DispatchUpdatesTo, so anything the notifications cause,
                // such as ItemCount or binding, reads the new list.
                _items = items;
                diffResult.DispatchUpdatesTo(this);
            }

            public override int GetItemViewType(int position)
            {
                var tuple = _items.GetItemFromPosition(position);
                // The view type is the enum value cast to int. OnCreateViewHolder casts it back,
                // so the two casts must stay in step.
                return (int) tuple.type;
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemViewType = (ProjectListViewModel.Items.ViewType) viewType;
                // The project and label headers share HeaderViewHolder with no click handling. The
                // restricted-project header uses the same holder but also gets a click handler.
                // Every other type, None included, falls through to a OneLineWithCountListItem
                // row.
                switch (itemViewType)
                {
                    case ProjectListViewModel.Items.ViewType.ProjectHeader:
                    case ProjectListViewModel.Items.ViewType.LabelHeader:
                        return new HeaderViewHolder(this, parent);
                    case ProjectListViewModel.Items.ViewType.RestrictedProjectHeader:
                        var holder = new HeaderViewHolder(this, parent);
                        holder.ItemView.Click += (_, _) =>
                        {
                            // The restricted header's handler emits without looking up the row,
                            // because that view type only ever means one thing.
                            _restrictedProjectHeaderSelected.OnNext(default(Unit));
                        };
                        return holder;
                }

                var viewHolder = RecyclerViewViewHolder.FromView(this,
                    new OneLineWithCountListItem(parent.Context));
                // One click handler serves every kind of one-line row. It decides at click time
                // which stream to emit on.
                viewHolder.ItemView.Click += (_, _) =>
                {
                    // The position is read when the row is clicked, not captured when it was
                    // created, so a reused or moved holder resolves to its current row. For
                    // example, a holder created at position 3 and moved to 5 by a diff looks up
                    // position 5.
                    var (clickedViewType, project, label) = _items.GetItemFromPosition(viewHolder.AdapterPosition);
                    switch (clickedViewType)
                    {
                        case ProjectListViewModel.Items.ViewType.Starred:
                            _starredSelected.OnNext(default);
                            return;
                        case ProjectListViewModel.Items.ViewType.ThisWeek:
                            _thisWeekSelected.OnNext(default);
                            return;
                        case ProjectListViewModel.Items.ViewType.Inbox:
                        case ProjectListViewModel.Items.ViewType.Project:
                        case ProjectListViewModel.Items.ViewType.RestrictedProject:
                            _projectSelected.OnNext(project);
                            return;
                        case ProjectListViewModel.Items.ViewType.Label:
                            _labelSelected.OnNext(label);
                            return;
                        case ProjectListViewModel.Items.ViewType.CreateProject:
                            _createProjectSelected.OnNext(default);
                            return;
                        case ProjectListViewModel.Items.ViewType.CreateLabel:
                            _createLabelSelected.OnNext(default);
                            return;
                        // A None row ignores taps. Any view type not listed throws.
                        case ProjectListViewModel.Items.ViewType.None:
                            return;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                };
                return viewHolder;
            }

            /// <summary>
            /// Header holders are bound first and return early. Other holders are treated as
            /// one-line rows whose fields depend on the view type.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var context = holder.ItemView.Context;
                var (viewType, project, label) = _items.GetItemFromPosition(position);

                // Only the three header view types may reach a HeaderViewHolder; any other type
                // there throws.
                if (holder is HeaderViewHolder headerViewHolder)
                {
                    switch (viewType)
                    {
                        case ProjectListViewModel.Items.ViewType.ProjectHeader:
                            Logger.Assert(headerViewHolder != null, nameof(headerViewHolder) + " != null");
                            headerViewHolder.Title = context.GetString(Resource.String.common_projects_title);
                            headerViewHolder.IconVisibility = ViewStates.Gone;
                            break;
                        case ProjectListViewModel.Items.ViewType.RestrictedProjectHeader:
                            Logger.Assert(headerViewHolder != null, nameof(headerViewHolder) + " != null");
                            headerViewHolder.Title = context.GetString(Resource.String.todo_restricted_project_section);
                            // Only the restricted-project header shows an icon, and it has a click
                            // action that the other headers lack.
                            headerViewHolder.Icon = context.GetDrawable(Resource.Drawable.ic_info_24dp);
                            headerViewHolder.IconVisibility = ViewStates.Visible;
                            break;
                        case ProjectListViewModel.Items.ViewType.LabelHeader:
                            Logger.Assert(headerViewHolder != null, nameof(headerViewHolder) + " != null");
                            headerViewHolder.Title = context.GetString(Resource.String.common_project_label_title);
                            headerViewHolder.IconVisibility = ViewStates.Gone;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    return;
                }

                // The as cast yields null when the item view is not a OneLineWithCountListItem.
                // Each branch asserts against that before using it.
                var oneLineWithCountListItem = holder.ItemView as OneLineWithCountListItem;
                switch (viewType)
                {
                    case ProjectListViewModel.Items.ViewType.Starred:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.ic_star_border_24dp);
                        // The starred row's title comes from the snapshot rather than a string
                        // resource, so AreContentsTheSame also compares that name.
                        oneLineWithCountListItem.Title = _items.StarredTaskListName;
                        // The count is hidden when it is zero. For example, StarredTaskCount 0
                        // hides the count, though its text is still set to "0". A count of 5 shows
                        // "5".
                        oneLineWithCountListItem.CountTextVisibility = _items.StarredTaskCount > 0
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        oneLineWithCountListItem.CountText = _items.StarredTaskCount.ToString();
                        oneLineWithCountListItem.Activated = false;
                        break;
                    case ProjectListViewModel.Items.ViewType.ThisWeek:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.clock_24);
                        oneLineWithCountListItem.Title = context.GetString(Resource.String.common_this_week_title);
                        oneLineWithCountListItem.CountTextVisibility = _items.ThisWeekTaskCount > 0
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        oneLineWithCountListItem.CountText = _items.ThisWeekTaskCount.ToString();
                        oneLineWithCountListItem.Activated = false;
                        break;
                    case ProjectListViewModel.Items.ViewType.Inbox:
                    case ProjectListViewModel.Items.ViewType.Project:
                    // project is used without a null check, so these three view types require
                    // GetItemFromPosition to supply a ProjectInfo.
                    case ProjectListViewModel.Items.ViewType.RestrictedProject:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.ic_folder_24dp);
                        // The folder icon is tinted with the project's default color, converted to
                        // an Android color.
                        oneLineWithCountListItem.IconTintList =
                            ColorStateList.ValueOf(project.Project.DefaultColor.ToAndroidColor());
                        oneLineWithCountListItem.Title = project.Project.Name;
                        oneLineWithCountListItem.CountTextVisibility = project.UnfinishedTaskCount > 0
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        oneLineWithCountListItem.CountText = project.UnfinishedTaskCount.ToString();
                        oneLineWithCountListItem.Activated = false;
                        break;
                    case ProjectListViewModel.Items.ViewType.CreateProject:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        // Only the two creation rows set Activated to true. They hide the count
                        // and leave CountText and IconTintList untouched.
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.ic_add_circle_outline_gray_24dp);
                        oneLineWithCountListItem.Title = context.GetString(Resource.String.common_createlist_title);
                        oneLineWithCountListItem.CountTextVisibility = ViewStates.Gone;
                        oneLineWithCountListItem.Activated = true;
                        break;
                    // label is used without a null check, so this view type requires
                    // GetItemFromPosition to supply label info. The icon is tinted with the label
                    // definition's color.
                    case ProjectListViewModel.Items.ViewType.Label:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.ic_label_rounded_24dp);
                        oneLineWithCountListItem.IconTintList =
                            ColorStateList.ValueOf(label.LabelDefinition.Color.ToAndroidColor());
                        oneLineWithCountListItem.Title = label.LabelDefinition.Name;
                        oneLineWithCountListItem.CountTextVisibility = label.UnfinishedTaskCount > 0
                            ? ViewStates.Visible
                            : ViewStates.Gone;
                        oneLineWithCountListItem.CountText = label.UnfinishedTaskCount.ToString();
                        oneLineWithCountListItem.Activated = false;
                        break;
                    case ProjectListViewModel.Items.ViewType.CreateLabel:
                        Logger.Assert(oneLineWithCountListItem != null, nameof(oneLineWithCountListItem) + " != null");
                        oneLineWithCountListItem.Icon = context.GetDrawable(Resource.Drawable.ic_add_circle_outline_gray_24dp);
                        oneLineWithCountListItem.Title = context.GetString(Resource.String.project_label_title_new);
                        oneLineWithCountListItem.CountTextVisibility = ViewStates.Gone;
                        oneLineWithCountListItem.Activated = true;
                        break;
                    // A None row binds nothing and keeps whatever the holder already shows.
                    case ProjectListViewModel.Items.ViewType.None:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Wraps the item_project_or_label_header layout and finds its title and icon views by
            /// Android's built-in ids. Callers set only the title, icon and icon visibility.
            /// </summary>
            public class HeaderViewHolder : RecyclerViewViewHolder
            {
                protected TextView TitleView { get; }
                protected ImageView IconView { get; }

                public string Title
                {
                    // A null TextView text is reported as an empty string.
                    get => TitleView.Text ?? "";
                    set => TitleView.Text = value;
                }

                public Drawable Icon
                {
                    get => IconView.Drawable;
                    set => IconView.SetImageDrawable(value);
                }

                public ViewStates IconVisibility
                {
                    get => IconView.Visibility;
                    set => IconView.Visibility = value;
                }

                public HeaderViewHolder(ILifecycleOwner owner, ViewGroup parent) : base(owner, parent,
                    Resource.Layout.item_project_or_label_header)
                {
                    TitleView = ItemView.FindById<TextView>(Android.Resource.Id.Title);
                    IconView = ItemView.FindById<ImageView>(Android.Resource.Id.Icon);
                }

                /// <summary>
                /// Sets the title from a string resource id, as an alternative to assigning the
                /// Title string.
                /// </summary>
                public void SetTitle([StringRes] int resId)
                {
                    TitleView.SetText(resId);
                }
            }

            /// <summary>
            /// Tells DiffUtil how the old and new Items snapshots relate. Fixed rows match by view
            /// type alone, while projects and labels match by id. Contents are compared on the same
            /// fields OnBindViewHolder draws.
            /// </summary>
            private class DiffCallback : DiffUtil.Callback
            {
                private readonly ProjectListViewModel.Items _oldItems;
                private readonly ProjectListViewModel.Items _newItems;

                public DiffCallback(ref ProjectListViewModel.Items oldItems, ref ProjectListViewModel.Items newItems)
                {
                    _oldItems = oldItems;
                    _newItems = newItems;
                }

                public override int NewListSize => _newItems.ItemCount;

                public override int OldListSize => _oldItems.ItemCount;

                /// <summary>
                /// When either snapshot is not loaded, no rows match, so DiffUtil treats the change
                /// as removing every old row and inserting every new one. Otherwise the view types
                /// must be equal before ids are compared.
                /// </summary>
                public override bool AreItemsTheSame(int oldItemPosition, int newItemPosition)
                {
                    if (!_oldItems.IsLoaded) return false;
                    if (!_newItems.IsLoaded) return false;

                    var (itemViewType, projectInfo, projectLabelInfo) = _oldItems.GetItemFromPosition(oldItemPosition);
                    var (newItemViewType, newProjectInfo, newProjectLabelInfo) =
                        _newItems.GetItemFromPosition(newItemPosition);

                    // 表示テンプレートが同じ、かつ ID を持っている場合、そのIDが同じであれば同じ

                    if (itemViewType != newItemViewType) return false;
                    switch (itemViewType)
                    {
                        // These rows occur at most once by type, so an equal view type is enough
                        // to count as the same row. Inbox is matched by type here, but
                        // AreContentsTheSame still compares its project fields.
                        case ProjectListViewModel.Items.ViewType.Inbox:
                        case ProjectListViewModel.Items.ViewType.Starred:
                        case ProjectListViewModel.Items.ViewType.ThisWeek:
                        case ProjectListViewModel.Items.ViewType.ProjectHeader:
                        case ProjectListViewModel.Items.ViewType.CreateProject:
                        case ProjectListViewModel.Items.ViewType.RestrictedProjectHeader:
                        case ProjectListViewModel.Items.ViewType.LabelHeader:
                        case ProjectListViewModel.Items.ViewType.CreateLabel:
                            return true;
                        // Project rows match by ProjectId. For example, project A at old position
                        // 4 and at new position 5 is the same item, so DiffUtil records a move
                        // rather than a removal and an insertion. A missing ProjectInfo on either
                        // side means no match.
                        case ProjectListViewModel.Items.ViewType.Project:
                        case ProjectListViewModel.Items.ViewType.RestrictedProject:
                            if (projectInfo == null) return false;
                            if (newProjectInfo == null) return false;
                            return projectInfo.Project.ProjectId == newProjectInfo.Project.ProjectId;
                        // Labels match by ProjectGlobalLabelDefinitionId, and missing label info
                        // on either side means no match.
                        case ProjectListViewModel.Items.ViewType.Label:
                            if (projectLabelInfo == null) return false;
                            if (newProjectLabelInfo == null) return false;
                            return projectLabelInfo.LabelDefinition.ProjectGlobalLabelDefinitionId ==
                                   newProjectLabelInfo.LabelDefinition.ProjectGlobalLabelDefinitionId;
                        // None rows never match one another, so they are always removed and
                        // reinserted.
                        case ProjectListViewModel.Items.ViewType.None:
                            return false;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }

                public override bool AreContentsTheSame(int oldItemPosition, int newItemPosition)
                {
                    // Contents are compared only for rows that are already the same item. This
                    // also returns false whenever either snapshot is unloaded.
                    if (!AreItemsTheSame(oldItemPosition, newItemPosition)) return false;

                    var (itemViewType, projectInfo, projectLabelInfo) = _oldItems.GetItemFromPosition(oldItemPosition);
                    var (_, newProjectInfo, newProjectLabelInfo) = _newItems.GetItemFromPosition(newItemPosition);

                    switch (itemViewType)
                    {
                        // Headers and creation rows always match, because their bound text comes
                        // from fixed resources.
                        case ProjectListViewModel.Items.ViewType.ProjectHeader:
                        case ProjectListViewModel.Items.ViewType.CreateProject:
                        case ProjectListViewModel.Items.ViewType.RestrictedProjectHeader:
                        case ProjectListViewModel.Items.ViewType.LabelHeader:
                        case ProjectListViewModel.Items.ViewType.CreateLabel:
                            return true;
                        // This week's row only displays its count, so the count is all that is
                        // compared.
                        case ProjectListViewModel.Items.ViewType.ThisWeek:
                            return _oldItems.ThisWeekTaskCount == _newItems.ThisWeekTaskCount;
                        case ProjectListViewModel.Items.ViewType.Starred:
                            // The starred row compares its count and its list name, the two
                            // snapshot values it displays.
                            return _oldItems.StarredTaskCount == _newItems.StarredTaskCount && _oldItems.StarredTaskListName == _newItems.StarredTaskListName;
                        case ProjectListViewModel.Items.ViewType.Inbox:
                        case ProjectListViewModel.Items.ViewType.Project:
                        case ProjectListViewModel.Items.ViewType.RestrictedProject:
                            if (projectInfo == null) return false;
                            if (newProjectInfo == null) return false;
                            // Name, default color and unfinished count are what a project row
                            // displays. For example, a count going from 3 to 4 returns false and
                            // the row is rebound.
                            return projectInfo.Project.Name == newProjectInfo.Project.Name &&
                                   projectInfo.Project.DefaultColor == newProjectInfo.Project.DefaultColor &&
                                   projectInfo.UnfinishedTaskCount == newProjectInfo.UnfinishedTaskCount;
                        case ProjectListViewModel.Items.ViewType.Label:
                            if (projectLabelInfo == null) return false;
                            if (newProjectLabelInfo == null) return false;
                            // Labels compare name, color and unfinished count, matching what
                            // OnBindViewHolder draws for a label row.
                            return projectLabelInfo.LabelDefinition.Name ==
                                newProjectLabelInfo.LabelDefinition.Name &&
                                   projectLabelInfo.LabelDefinition.Color ==
                                newProjectLabelInfo.LabelDefinition.Color &&
                                   projectLabelInfo.UnfinishedTaskCount ==
                                newProjectLabelInfo.UnfinishedTaskCount;
                        case ProjectListViewModel.Items.ViewType.None:
                            return false;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }
    }
}
