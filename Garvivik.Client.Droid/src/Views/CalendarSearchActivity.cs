/*
 * Runs a calendar search screen in which a RecyclerView adapter shows the view model's mixed rows:
 * section headers, schedules, holidays, tasks and year indicators. OnViewCreated builds the
 * toolbar, the restriction overlay, the adapter and a scroll listener. SetupView then subscribes
 * the adapter to item changes and switches the visible view from the combined search state and
 * item count. While the list scrolls, the listener reports the date at the top to the view model
 * and asks it to widen the searched range when either end comes within a threshold. As each batch
 * of item changes arrives, the adapter re-anchors the scroll position so the visible rows stay in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Java.Lang;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Infrastructures.Tracking.View;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Linq;
using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;
using Garvivik.Shared;
using Activity = Android.App.Activity;
using ActivityArgs = Garvivik.Client.Droid.Views.Infrastructures.ActivityArgs<Garvivik.Client.Droid.Views.CalendarSearchActivity>;
using SearchState = Garvivik.Client.Logics.Domains.Calendar.CalendarSearch.State;
using View = Android.Views.View;
using ViewGroup = Android.Views.ViewGroup;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Up navigation returns to MainTabActivity, and the screen is locked to portrait.
    /// </summary>
    [Activity(ParentActivity = typeof(MainTabActivity), ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class CalendarSearchActivity : ViewModelActivityBase<CalendarSearchActivity.Args, CalendarSearchViewModel>
    {
        // ==============================================================================
        // Events / Delegates / Inner classes
        // ==============================================================================
        
        public class Args : ActivityArgs
        {
        }
        
        /// <summary>
        /// The four mutually exclusive screen modes that UpdateViewByState chooses between; each
        /// one shows exactly one of the grayout, the global indicator, the list or the empty text.
        /// </summary>
        private enum ViewState
        {
            Grayout,
            GlobalIndicator,
            Result,
            EmptyResult
        }

        /// <summary>
        /// Binds CalendarSearchViewModel.Items to a RecyclerView, turns content row clicks into
        /// intents on TransitionRequested, and keeps the scroll position steady as the item list
        /// changes.
        /// </summary>
        private class Adapter : ViewModelRecyclerViewAdapter<CalendarSearchViewModel>
        {
            public override int ItemCount => Items.Count;

            /// <summary>
            /// An out-of-range position reports the Schedule type, so OnCreateViewHolder still
            /// creates a content holder; OnBindViewHolder then skips that position.
            /// </summary>
            public override int GetItemViewType(int position)
            {

                var item = GetItemOrNull(position);
                if (item == null)
                    return (int) CalendarSearchViewModel.ItemType.Schedule;

                // The enum value goes out as the view type int and is cast back to ItemType in
                // OnCreateViewHolder.
                return (int) item.ItemType;
            }

            private readonly IViewActionInvoker _invoker;
            /// <summary>
            /// Holds the single ItemsChanged subscription. Assigning a new one disposes the
            /// previous one, so calling NotifySourceUpdated again never leaves two handlers
            /// notifying the adapter.
            /// </summary>
            private readonly SerialDisposable _changedListener = new SerialDisposable();
            /// <summary>
            /// One subscription slot per indicator view. When a recycled indicator is bound again,
            /// its SearchingYear subscription is replaced rather than stacked.
            /// </summary>
            private readonly Dictionary<View, SerialDisposable> _indicatorListeners = new Dictionary<View, SerialDisposable>();
            /// <summary>
            /// Content row clicks push their detail intent here, and the activity subscribes
            /// through TransitionRequested to start it.
            /// </summary>
            private readonly Subject<Intent> _transitionRequested = new Subject<Intent>();

            private LinearLayoutManager _layoutManager;
            private RecyclerView _recyclerView;

            public Adapter(IViewActionInvoker invoker, ILifecycleOwner owner, CalendarSearchViewModel viewModel) : base(owner, viewModel)
            {
                _invoker = invoker;
            }

            /// <summary>
            /// Has to run before NotifySourceUpdated or GetTopDate, because both rely on
            /// _layoutManager and _recyclerView being set here.
            /// </summary>
            public void SetupWithRecyclerView(RecyclerView recyclerView)
            {
                _recyclerView = recyclerView;
                
                _layoutManager = new LinearLayoutManager(recyclerView.Context, LinearLayoutManager.Vertical, false);
                recyclerView.SetLayoutManager(_layoutManager);
                // Draws a full-bleed divider for section header rows and no divider for any other
                // row type.
                recyclerView.AddItemDecoration(new ViewTypeDividerItemDecoration<CalendarSearchViewModel.ItemType>(recyclerView.Context, x =>
                    x == CalendarSearchViewModel.ItemType.SectionHeader
                        ? PositionDividerItemDecoration.DividerKind.FullBleed
                        : PositionDividerItemDecoration.DividerKind.None));
                
                recyclerView.SetAdapter(this);
            }

            /// <summary>
            /// Replaces the items-changed subscription, then rebinds everything. Indicator
            /// subscriptions are cleared first because every row is about to be bound again.
            /// </summary>
            public void NotifySourceUpdated()
            {
                ClearIndicatorListeners();

                _changedListener.Disposable = ViewModel.ItemsChanged.SubscribeWeakWithLogging(argsArray =>
                {
                    // Calculate scrolling top index
                    var dividerTop = _recyclerView.GetChildAt(0)?.Top ?? 0;
                    var topIndex = _layoutManager.FindFirstVisibleItemPosition();
                    // When the list sits at its very top and row 0 is an indicator, the anchor
                    // becomes the first real row at offset 0, so rows inserted above it keep that
                    // row at the top.
                    if (topIndex == 0 /* View is the top. */ &&
                        Items.Count >= 1 && Items[0] is CalendarSearchViewModel.Item.Indicator
                    )
                    {
                        topIndex = 1;
                        dividerTop = 0;
                    }

                    // True when the current count equals net insertions, meaning the list was
                    // empty before this batch. For example, 0 rows plus 5 inserted gives 5 == 5,
                    // while 3 existing rows plus 5 inserted gives 8 != 5.
                    var isUpdatedFromEmpty = Items.Count == argsArray.OfType<CalendarSearchViewModel.ItemsInsertedArgs>().Sum(x => x.Count)
                        - argsArray.OfType<CalendarSearchViewModel.ItemsRemovedArgs>().Sum(x => x.Count);

                    var scrollShouldBeAdjusted = false;
                    foreach (var args in argsArray)
                    {
                        switch (args)
                        {
                            case CalendarSearchViewModel.ItemsInsertedArgs insertedArgs:
                                NotifyItemRangeInserted(insertedArgs.Index, insertedArgs.Count);
                                // Inserting at or before the anchor shifts it down by the inserted
                                // positions that lie at or before it. For example, with topIndex
                                // 10 and 2 rows inserted at 3, both positions count and topIndex
                                // becomes 12.
                                if (insertedArgs.Index <= topIndex)
                                {
                                    scrollShouldBeAdjusted = true;
                                    topIndex +=
                                        Enumerable.Range(insertedArgs.Index, insertedArgs.Count).Count(x => x <= topIndex);
                                }

                                break;
                            case CalendarSearchViewModel.ItemsRemovedArgs removedArgs:
                                NotifyItemRangeRemoved(removedArgs.Index, removedArgs.Count);
                                // Removing at or before the anchor shifts it up in the same way.
                                // With topIndex 10 and 3 rows removed at 4, positions 4 to 6 count
                                // and topIndex becomes 7.
                                if (removedArgs.Index <= topIndex)
                                {
                                    scrollShouldBeAdjusted = true;
                                    topIndex -=
                                        Enumerable.Range(removedArgs.Index, removedArgs.Count).Count(x => x <= topIndex);
                                }

                                break;
                            // A reset rebinds every row and is treated like filling an empty list,
                            // so the view is repositioned near today instead of at the old anchor.
                            case CalendarSearchViewModel.ItemsResetArgs resetArgs:
                                NotifyDataSetChanged();
                                isUpdatedFromEmpty = true;
                                break;
                            default:
                                // Unrecognised change args are only logged; no adapter
                                // notification is sent for them.
                                Logger.Warn(
                                    $"Unknown args type {(args.GetType().Name)} is detected.");
                                break;
                        }
                    }

                    // With no rows there is nothing to scroll to.
                    if (Items.Count <= 0)
                        return;
                    
                    // After filling from empty, the list jumps to the section nearest today.
                    // Otherwise, if the anchor moved, the anchored row is restored at its earlier
                    // pixel offset so the visible content does not jump.
                    if (isUpdatedFromEmpty)
                    {
                        // Scroll to position when view has no items.
                        var indexOpt = GetNearestTaskPosition();
                        if (indexOpt != null)
                            _layoutManager.ScrollToPositionWithOffset(indexOpt.Value, 0);
                    }
                    else if (scrollShouldBeAdjusted)
                    {
                        _layoutManager.ScrollToPositionWithOffset(topIndex, dividerTop);
                    }
                });

                // Rebinds all rows against the current Items, since changes made before the
                // subscription existed were never notified one by one.
                NotifyDataSetChanged();
            }

            /// <summary>
            /// Returns the section date of the first visible row. It gives null when the list is
            /// empty, when no row is visible (a negative position), or when the top row is neither
            /// a header nor a content item, such as an indicator.
            /// </summary>
            public UserDate? GetTopDate()
            {
                if (Items.Count == 0)
                    return null;

                var position = _layoutManager.FindFirstVisibleItemPosition();
                if (position < 0)
                    return null;
                
                var itemOrNull = GetItemOrNull(position);
                switch (itemOrNull)
                {
                    case CalendarSearchViewModel.Item.SectionHeader sectionHeader:
                        return sectionHeader.Date;
                    case CalendarSearchViewModel.IContentItem contentItem:
                        return contentItem.SectionDate;
                    default:
                        return null;
                }
            }

            /// <summary>
            /// Positions outside Items are ignored. Schedule, holiday and task rows share one
            /// holder type and bind the same way with their calendar item and section date.
            /// </summary>
            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                var item = GetItemOrNull(position);
                if (item == null)
                    return;

                switch (item)
                {
                    case CalendarSearchViewModel.Item.Schedule scheduleItem:
                    {
                        var viewHolder = (CalendarDrawerListCalendarItemViewHolder) holder;
                        viewHolder.Bind(scheduleItem.CalendarItem, scheduleItem.SectionDate);
                        break;
                    }
                    case CalendarSearchViewModel.Item.Holiday holiday:
                    {
                        var viewHolder = (CalendarDrawerListCalendarItemViewHolder) holder;
                        viewHolder.Bind(holiday.CalendarItem, holiday.SectionDate);
                        break;
                    }
                    case CalendarSearchViewModel.Item.Task taskItem:
                    {
                        var viewHolder = (CalendarDrawerListCalendarItemViewHolder) holder;
                        viewHolder.Bind(taskItem.CalendarItem, taskItem.SectionDate);
                        break;
                    }
                    case CalendarSearchViewModel.Item.SectionHeader sectionItem:
                    {
                        var viewHolder = (SectionHeaderListItem) holder.ItemView;
                        viewHolder.Title = sectionItem.Title;
                        break;
                    }
                    case CalendarSearchViewModel.Item.Indicator indicatorItem:
                    {
                        var view = (CalendarSearchIndicator) holder.ItemView;
                        // Rebinding this view disposes its earlier SearchingYear subscription
                        // through the per-view SerialDisposable before the new one is stored.
                        _indicatorListeners.GetOrAdd(view, _ => new SerialDisposable()).Disposable =
                            indicatorItem.SearchingYear.SubscribeAsViewAction(_invoker, x => { view.SearchingYear = x; });
                        view.Direction = indicatorItem.Direction;
                        view.Position = position;
                        break;
                    }
                    default:
                        return;
                }
            }

            /// <summary>
            /// Content types share a click-handling holder; indicator and section header rows wrap
            /// plain views. Any other view type throws.
            /// </summary>
            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var itemType = (CalendarSearchViewModel.ItemType) viewType;
                switch (itemType)
                {
                    case CalendarSearchViewModel.ItemType.Holiday:
                    case CalendarSearchViewModel.ItemType.Schedule:
                    case CalendarSearchViewModel.ItemType.Task:
                        var holder = new CalendarDrawerListCalendarItemViewHolder(this, parent, false);
                        holder.ItemView.ClickAsViewAction(_invoker, () =>
                        {
                            // The row is looked up from AdapterPosition when the click happens,
                            // because recycled holders show different rows over time; a stale or
                            // unbound position yields null and the click is ignored.
                            if (!(GetItemOrNull(holder.AdapterPosition) is CalendarSearchViewModel.IContentItem item))
                                return;

                            var intent = CalendarItemTransition.GetShowItemDetailIntent(item.CalendarItem,
                                holder.ItemView.Context, true);
                            // Items with no detail intent do nothing when clicked.
                            if (intent == null)
                                return;

                            _transitionRequested.OnNext(intent);
                        }, ExecutingViewState.KeepCurrent);
                        if (itemType == CalendarSearchViewModel.ItemType.Task)
                        {
                            // Only task rows get the icon handler. It toggles the task status
                            // asynchronously, then returns to the main thread before updating the
                            // icon with the result.
                            holder.TaskIconClick += async (s, e) =>
                            {
                                var item = GetItemOrNull(holder.AdapterPosition) as CalendarSearchViewModel.Item.Task;
                                if (item == null)
                                    return;

                                var used = await ViewModel.ToggleTaskStatusAsync(item);
                                await UIDispatcher.OnMainThread();
                                holder.UseTaskIcon(used);
                            };
                        }
                        return holder;
                    
                    case CalendarSearchViewModel.ItemType.Indicator:
                        // The indicator view gets the shared layout manager, fills the width, and
                        // has the same vertical margin above and below.
                        return RecyclerViewViewHolder.FromView(this,
                            new CalendarSearchIndicator(parent.Context, _layoutManager)
                            {
                                LayoutParameters = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent,
                                    ViewGroup.LayoutParams.WrapContent)
                                {
                                    TopMargin = parent.Context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_search_indicator_v_margin),
                                    BottomMargin = parent.Context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_search_indicator_v_margin)
                                }
                            }
                        );
                    case CalendarSearchViewModel.ItemType.SectionHeader:
                        return RecyclerViewViewHolder.FromView(this,
                            new SectionHeaderListItem(parent.Context));
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // =============================================================================
            // Internal methods
            // =============================================================================

            private CalendarSearchViewModel.IItem GetItemOrNull(int index)
            {
                // Guards against negative positions, which AdapterPosition reports for unbound
                // holders, and against positions past the end after the list shrinks.
                if (index < 0)
                    return null;
                if (index >= Items.Count)
                    return null;

                return Items[index];
            }

            /// <summary>
            /// Disposes every indicator subscription and forgets the views. It runs on each
            /// re-source and on cleanup.
            /// </summary>
            private void ClearIndicatorListeners()
            {
                foreach (var v in _indicatorListeners.Values)
                {
                    v.Dispose();
                }

                _indicatorListeners.Clear();
            }

            /// <summary>
            /// Base cleanup runs first, then the indicator and items-changed subscriptions are
            /// released.
            /// </summary>
            public override void Cleanup()
            {
                base.Cleanup();
                ClearIndicatorListeners();
                _changedListener.Dispose();
            }

            /// <summary>
            /// Reads ViewModel.Items on every access, so each use sees the view model's current
            /// list.
            /// </summary>
            private IReadOnlyList<CalendarSearchViewModel.IItem> Items => ViewModel.Items;
            public IObservable<Intent> TransitionRequested => _transitionRequested;

            /// <summary>
            /// Maps each section header's date to its position in date order. If every header falls
            /// before today, the last header is chosen; otherwise the first header dated today or
            /// later. For example, with headers at positions 0, 4 and 8 and today between the
            /// second and third dates, the result is 8.
            /// </summary>
            private int? GetNearestTaskPosition()
            {
                var indexDictionary = Items
                    .WithIndex()
                    .Select(x => (x.Index, x.Item as CalendarSearchViewModel.Item.SectionHeader))
                    .Where(x => x.Item2 != null)
                    .ToSortedDictionary(x => x.Item2.Date, x => x.Index);

                if (indexDictionary.Count <= 0)
                    return null;

                var today = ViewModel.Today.Value;
                if (indexDictionary.Last().Key < today)
                    return indexDictionary.Last().Value;

                var pair = indexDictionary.Where(x => today <= x.Key).FirstOrNull();
                if (pair == null)
                    return null;

                return pair.Value.Value;
            }
        }

        // =============================================================================
        // Property
        // =============================================================================

        protected override bool RequireApplicationStarted => true;
        
        protected override int LayoutResource => Resource.Layout.activity_calendar_search;
        
        protected override ToolbarType ToolbarType => ToolbarType.Undefined;
        
        public override IStatusBarSettings StatusBarSettings => KnownStatusBarSettings.Light;
        
        /// <summary>
        /// Once the view model is ready for requery, interaction stays blocked until the search
        /// reports NoData or at least one item exists. CombineLatest waits for both CurrentState
        /// and ItemsChanged to emit before checking.
        /// </summary>
        protected override IObservable<Unit> BlockInteractionUntilObservable
        {
            get
            {
                if (!ViewModel.PreparedForRequery)
                    return base.BlockInteractionUntilObservable;
                
                return ViewModel.CurrentState.CombineLatest(ViewModel.ItemsChanged,
                    (state, _) => (state, ViewModel.Items.Count >= 1))
                    .Where(x => x.state == SearchState.NoData || x.Item2)
                    .Select(x => Unit.Default);
            }
        }
        
        // =============================================================================
        // Member variables
        // =============================================================================

        private Adapter _adapter;
        /// <summary>
        /// The full-screen indicator shown while a search has no rows yet; SetupView keeps its year
        /// in step with CurrentRange.
        /// </summary>
        private CalendarSearchIndicator _globalIndicator;

        // =============================================================================
        // Constructors
        // =============================================================================
        
        public CalendarSearchActivity()
        {
            // The analytics event is sent only on the first OnCreate, not when the activity is
            // recreated.
            OnCreateAsObservable.Where(x => x.IsFirstCall).SubscribeWeakWithLogging(_ =>
            {
                GarvivikApplication.Current.AnalyticsTracker.TrackEvent(new Garvivik.Client.Infrastructures.Tracking.View.CalendarSearch());
            }).AddTo(LifetimeCleanable);

            // Edit results from opened schedule or task screens push their message as a
            // notification, unless the edit was canceled or the message is empty.
            RegisterOnViewResult<ScheduleEditResult>(x =>
            {
                if (x.IsCanceled)
                    return;
                if (!string.IsNullOrEmpty(x.Message))
                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
            });
            RegisterOnViewResult<TaskEditResult>(x =>
            {
                if (x.IsCanceled)
                    return;
                if (!string.IsNullOrEmpty(x.Message))
                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
            });
        }
        
        // =============================================================================
        // Methods
        // =============================================================================
        
        protected override CalendarSearchViewModel CreateViewModel(IViewStateLifecycle lifecycle)
        {
            return new CalendarSearchViewModel(lifecycle);
        }

        protected override void InitializeViewModel(CalendarSearchViewModel viewModel, Args args)
        {
            // Initialization is started without waiting, so the view is built while the view model
            // loads.
            viewModel.InitializeAsync().Forget();
        }

        protected override void OnViewCreated()
        {
            _globalIndicator = FindViewById<CalendarSearchIndicator>(Resource.Id.activity_calendar_search_indicator);
            
            // Setup toolbar
            var toolbar = FindViewById<SearchToolbar>(Resource.Id.activity_calendar_search_toolbar);
            toolbar.Hint = Resources.GetString(Resource.String.calendar_drawer_search_label);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            
            // Setup limit indicator
            var restrictionIndicator = FindViewById<View>(Resource.Id.activity_calendar_search_grayout);
            // The grayout overlay gets a negative top margin equal to the top bar height, which
            // shifts it up over that area.
            var restrictionIndicatorParams = (ViewGroup.MarginLayoutParams) restrictionIndicator.LayoutParameters;
            restrictionIndicatorParams.TopMargin = -Resources.GetDimensionPixelSize(Resource.Dimension.calendar_top_bar_height);
            restrictionIndicator.LayoutParameters = restrictionIndicatorParams;
            // The restriction message links to the plan guidance screen; its clear button closes
            // this search screen.
            restrictionIndicator.FindById(Resource.Id.activity_calendar_search_restriction).ClickAsViewAction(this, () =>
            {
                StartActivity(new PlanGuidanceActivity.Args().ToIntent(this));
            }, ExecutingViewState.KeepCurrent);
            restrictionIndicator.FindById(Resource.Id.calendar_search_restriction_clearMessage).ClickAsViewAction(this, () =>
            {
                Finish();
            }, ExecutingViewState.KeepCurrent);
            
            // Setup recycler view
            _adapter = new Adapter(this, ViewLifecycleOwner, ViewModel);
            var recyclerView = FindViewById<RecyclerView>(Resource.Id.activity_calendar_search_list);
            _adapter.SetupWithRecyclerView(recyclerView);

            // Subscribe adapter actions
            _adapter.TransitionRequested.SubscribeWeakWithLogging(x =>
            {
                ViewHelper.HideKeyboard(this);
                toolbar.ClearFocusToEditText();
                
                StartActivityForResult(x, 0);
            }).AddTo(LifetimeCleanable);
            // Every toolbar text change becomes the view model's query string.
            toolbar.Text.SubscribeWeak(x => { ViewModel.QueryString.Value = x; }).AddTo(LifetimeCleanable);

            // Extend range
            var extensionThreshold =
                Resources.GetDimensionPixelOffset(Resource.Dimension.calendar_search_extend_threshold);
            // Scroll events are ignored until the view model is prepared and has rows. After that,
            // each event updates the viewing date and may extend the range at either end.
            recyclerView.ScrollChange += (s, e) =>
            {
                if (!ViewModel.Prepared.Value)
                    return;
                if (ViewModel.Items.Count == 0)
                    return;

                // Notify viewing date
                var topDate = _adapter?.GetTopDate();
                if (topDate != null)
                    ViewModel.ViewingDate.Value = topDate;

                // Extend
                var topSideOffset = recyclerView.ComputeVerticalScrollOffset();
                // When the top edge is within the threshold of the content start, older results
                // are requested.
                if (topSideOffset <= extensionThreshold)
                    ViewModel.ExtendRangeBackward();

                var scrollRange = recyclerView.ComputeVerticalScrollRange();
                // The remaining pixels below the viewport. For example, a range of 5000, an offset
                // of 3800 and a height of 1000 leave 200, so forward extension fires when the
                // threshold is at least 200. With short content, both extensions can fire in the
                // same event.
                var remain = scrollRange - topSideOffset - recyclerView.Height;
                if (remain <= extensionThreshold)
                    ViewModel.ExtendRangeForward();
            };
        }

        protected override void SetupView(CalendarSearchViewModel viewModel)
        {
            // Focus search toolbar on opening
            if (string.IsNullOrEmpty(viewModel.QueryString.Value))
            {
                var toolbar = FindViewById<SearchToolbar>(Resource.Id.activity_calendar_search_toolbar);
                toolbar.RequestFocusToEditText(this);
            }

            // Notify source updated
            _adapter?.NotifySourceUpdated();

            // Limit indicator
            var restrictionIndicator = FindViewById<View>(Resource.Id.activity_calendar_search_restriction);
            // Shows the restriction message inside the grayout only when the view model reports
            // restricted search.
            restrictionIndicator.Visibility = viewModel.IsSearchRestricted().ToViewState();
            
            // Grayout
            viewModel.CurrentState.CombineLatest(viewModel.ItemsChanged, (state, _) => (state, viewModel.Items.Count >= 1))
                .DistinctUntilChanged()
                .SubscribeWeakWithLogging(x =>
            {
                UpdateViewByState(x.state, x.Item2);
            }).AddTo(SetupViewCleanable);
            
            // Indicator
            viewModel.CurrentRange.SubscribeWeakWithLogging(x =>
            {
                // A range without a value leaves the indicator year unchanged.
                if (x.HasValue)
                    _globalIndicator.SearchingYear = x.Value.Start.Year;
            }).AddTo(SetupViewCleanable);
        }

        public override bool OnSupportNavigateUp()
        {
            // Up navigation is handled as a back press, so it finishes through Finish below with
            // its keyboard and animation handling.
            OnBackPressed();
            return false;
        }

        public override void Finish()
        {
            ViewHelper.HideKeyboard(this);
            base.Finish();
            // The exit animation is set right after finishing, so it replaces the default
            // transition.
            OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_out);
        }

        private void UpdateViewByState(SearchState state, bool hasItem)
        {
            // While a query is in flight, existing rows stay visible and the full-screen indicator
            // appears only when there are none. NoData maps to the empty message, Completed (a
            // finished search with items) to the list.
            var viewState = state switch
            {
                SearchState.Canceled => ViewState.Grayout,
                SearchState.Idle => hasItem ? ViewState.Result : ViewState.GlobalIndicator,
                SearchState.FirstSearch => hasItem ? ViewState.Result : ViewState.GlobalIndicator,
                SearchState.Search => hasItem ? ViewState.Result : ViewState.GlobalIndicator,
                SearchState.NoData => ViewState.EmptyResult,
                SearchState.Completed => hasItem ? ViewState.Result : ViewState.EmptyResult,

                SearchState.Initial => hasItem ? ViewState.Result : ViewState.GlobalIndicator,
                _ => LogAndReturn(state)
            };

            // Because viewState holds a single value, exactly one of these four views is visible
            // after each update.
            FindViewById<View>(Resource.Id.activity_calendar_search_grayout).Visibility = (viewState == ViewState.Grayout).ToViewState();
            FindViewById<View>(Resource.Id.activity_calendar_search_list).Visibility = (viewState == ViewState.Result).ToViewState();
            FindViewById<View>(Resource.Id.activity_calendar_search_emptyText).Visibility = (viewState == ViewState.EmptyResult).ToViewState();
            _globalIndicator.Visibility = (viewState == ViewState.GlobalIndicator).ToViewState();

            // Any state not listed above is logged and falls back to the grayout.
            ViewState LogAndReturn(SearchState state)
            {
                Logger.Warn($"Search state {state} is unknown.");
                return ViewState.Grayout;
            }
        }
    }
}
