/*
 * Shows a month calendar that pages horizontally, one month per page, with a bottom-sheet drawer
 * for a selected date and drag-and-drop stamp placement. OnViewCreated looks up the views and
 * hooks up the drag listener and the bottom sheet callback. SetupView then waits for the content
 * area's height, builds an Adapter sized to it, and binds each page asynchronously. Page selection
 * flows into OnPageChanged and the view model's month. The view model's DrawerState, while the
 * fragment is running, goes through UpdateDrawerState into BottomSheetCallback, which moves the
 * scroll view's bottom margin and reports sheet state back. Dialog results registered in the
 * constructor route stamp moves and deletes back to the view model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Animation;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomSheet;
using Garvivik.Client.Data;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Infrastructures;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Logics.Calendar.Adorner;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Serialization;
using Garvivik.Client.Droid.Serialization.Calendar;
using static Garvivik.Client.Droid.Views.Controls.DraggingStampView;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using Garvivik.Shared.Media;
using MessagePack;
using Nito.AsyncEx;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
	/// 横方向にスワイプするカレンダー画面
	/// </summary>
	public class HorizontalCalendarFragment : MonthlyCalendarFragmentBase<HorizontalCalendarFragment.Args, HorizontalCalendarViewModel>, HorizontalCalendarFragment.IPageOperator, IStampPlaceableFragment
	{
	    /// <summary>
	    /// The arguments are serialized with MessagePack under fixed integer keys, so changing a
	    /// key index changes the serialized form.
	    /// </summary>
	    [MessagePackObject]
		public class Args : FragmentArgs<HorizontalCalendarFragment>
		{
		    [Key(0)]
            public UserDate InitialDate { get; set; }
            [Key(1)]
            public bool ShowDrawer { get; set; }
		}

		/// <summary>
		/// Number of trailing weeks that DetermineMaxBottomMargin keeps out of its limit: the limit
		/// week is at most weekCount minus this value, minus one more.
		/// </summary>
		private const int _remainingWeekCount = 2;

        /// <summary>
        /// Holds the adapter's lifetime and the pager-scoped subscriptions for the current content
        /// height. It is cleared each time that height changes and is also registered in
        /// LifetimeCleanable so it ends with the fragment.
        /// </summary>
        private readonly CompositeCleanable _pagerCleanable = new CompositeCleanable();

        /// <summary>
        /// Given to every Adapter. It is built over _pagerCleanable, so an adapter's lifetime ends
        /// when the height changes and the cleanable is cleared.
        /// </summary>
        private readonly ILifecycleOwner _pagerLifecycleOwner;

        /// <summary>
        /// Replaced whenever the content area height changes and unset until the first height
        /// arrives in SetupView, so drag and stamp code that reads it must run after setup.
        /// </summary>
        private Adapter _adapter;

        /// <summary>
        /// Replaced in OnViewCreated before it is attached to DragListenerView. SetupView
        /// subscribes to the replaced instance.
        /// </summary>
        private ObservableDragListener _dragListener = new ObservableDragListener();

        /// <summary>
        /// Created in OnViewCreated. The SetupView subscriptions and UpdateDrawerState call it, so
        /// OnViewCreated must run first.
        /// </summary>
        private BottomSheetCallback _bottomSheetCallback;
        private CalendarDrawer _drawer;

        private ScrollView ScrollView { get; set; }

	    private ViewPager Pager { get; set; }

	    private BackToToday BackToToday { get; set; }

	    private LayoutNotificationFrameLayout ContentArea { get; set; }

        /// <summary>
        /// Views whose bottom padding is set to the tab top margin, both in OnViewCreated and again
        /// in OnEnteredImpl.
        /// </summary>
        private IReadOnlyList<View> PaddingTargets { get; set; }

	    protected override CalendarDrawer Drawer => _drawer;

		public override CalendarPerspectiveType PerspectiveType => CalendarPerspectiveType.Monthly;

		protected override bool RequireApplicationStarted => true;

		protected override bool RequireReloadOnResumed => false;

		protected override int LayoutResource => Resource.Layout.horizontal_calendar_fragment;

		protected override int AdjustTargetId => 2131296436;

		/// <summary>
		/// インスタンスを作成します。
		/// </summary>
		/// <param name="initialDate">初期表示日</param>
		/// <param name="showDrawer">下部のドロワーを表示するか</param>
		public static HorizontalCalendarFragment CreateInstance(
	        UserDate initialDate,
	        bool showDrawer)
		{
		    var args = new Args { InitialDate = initialDate, ShowDrawer = showDrawer };
	        return args.CreateFragment();
		}

		public HorizontalCalendarFragment()
		{
			// Registers the pager cleanable in the fragment lifetime so pager resources are
			// released even if the height never changes.
			_pagerCleanable.AddTo(LifetimeCleanable);
			_pagerLifecycleOwner = new LifecycleOwner(_pagerCleanable);

		    // Views are looked up on each view-creation event, before SetupView reads them.
		    OnViewCreatedAsObservable.SubscribeWeakWithLogging(_ => OnViewCreated()).AddTo(LifetimeCleanable);

		    // Handles results from the item creation screen. A saved result with a message pushes
		    // a notification once the fragment is running. A placement request starts stamp
		    // placing with the returned creation state.
		    this.RegisterOnViewResult<CalendarItemCreationResult>(async x =>
		    {
		        switch (x.Value)
		        {
		            case CalendarItemCreationResult.Saved r when !string.IsNullOrEmpty(r.Message):
		                // When WaitForRunning reports false, the message is dropped instead of
		                // being shown.
		                if (!await WaitForRunning())
		                    return;

		                GarvivikApplication.Current.GarvivikNotification.PushInfo(r.Message);
		                break;
		            case CalendarItemCreationResult.StampPlacementCalled r:
		                await ShowStampPlacement(r.CreationState);
		                break;
		        }
            });
            // Schedule edits and task edits are handled the same way: a cancel is ignored, and a
            // non-empty message is pushed once the fragment is running.
            this.RegisterOnViewResult<ScheduleEditResult>(async x =>
            {
                if (x.IsCanceled)
                    return;

                if (!string.IsNullOrEmpty(x.Message))
                {
                    if (!await WaitForRunning())
                        return;

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                }
            });
            this.RegisterOnViewResult<TaskEditResult>(async x =>
            {
                if (x.IsCanceled)
                    return;

                if (!string.IsNullOrEmpty(x.Message))
                {
                    if (!await WaitForRunning())
                        return;

                    GarvivikApplication.Current.GarvivikNotification.PushInfo(x.Message);
                }
            });
            // Result of the move-scope dialog opened after a stamp drop. Cancel deselects the
            // stamp. Otherwise SelectedIndex picks the scope from Scopes, the move is performed,
            // and the stamp is deselected after the message.
            this.RegisterOnViewResult<StampMoveSelectionDialog.Result>(async x =>
		    {
		        if (x.IsCanceled)
		        {
		            ViewModel.DeselectStamp();
		            return;
		        }

		        var scope = x.Parameter.Scopes[x.SelectedIndex];
                var result = await ViewModel.MoveStampAsync(x.Parameter.StampIdKey, x.Parameter.Date, x.Parameter.Position, scope);

                // The move may complete off the main thread, so execution returns to it before the
                // UI shows a message.
                await UIDispatcher.OnMainThread();
                result.DisplayMessageIfNeeded(this);
                ViewModel.DeselectStamp();
            });
            // Result of the delete confirmation. When the stamp needs a scope choice, the
            // selection dialog opens and its result arrives in the next handler. Otherwise the
            // stamp is deleted with the single Only scope.
            this.RegisterOnViewResult<StampDeleteConfirmationDialog.Result>(async x =>
            {
                if (x.IsCanceled)
                    return;

		        var stampIdKey = x.Parameter.StampIdKey;
		        var originDate = x.Parameter.OriginDate;

                if (x.Parameter.RequireSelection)
                {
                    // 削除範囲を選択させた結果を受け取る
                    var param = new StampDeleteSelectionDialog.Parameters
                    {
                        StampIdKey = stampIdKey,
                        OriginDate = originDate,
                        Scopes = x.Parameter.SelectableScopes
                    };
                    await StampDeleteSelectionDialog.Create(param).ShowAsync(this);
                }
                else
                {
                    // 唯一の削除範囲で削除を行う
                    var result = await ViewModel.DeleteStampAsync(stampIdKey, RoutineApplicableScope.Only);

                    await UIDispatcher.OnMainThread();
                    result.DisplayMessageIfNeeded(this);
                }
            });
            // Last step of the delete chain: the chosen index picks the scope, and the result
            // message is shown on the main thread.
            this.RegisterOnViewResult<StampDeleteSelectionDialog.Result>(async x =>
            {
                if (x.IsCanceled)
                    return;

                var scope = x.Parameter.Scopes[x.SelectedIndex];
                var result = await ViewModel.DeleteStampAsync(x.Parameter.StampIdKey, scope);

                await UIDispatcher.OnMainThread();
                result.DisplayMessageIfNeeded(this);
            });
            // Handles deletion of an attachment from the image detail screen. It acts only when
            // deletion was requested, the file has an attachment id and the item parameters were
            // sent back. The parameters are rebuilt from the bundle for the drawer view model.
            this.RegisterOnViewResult<ImageDetailResult>(async result =>
            {
                if (!result.IsDelete)
                    return;
                if (!result.DeleteTargetFile.AttachmentFileId.HasValue)
                    return;
                if (result.SerializedParameters == null)
                    return;

                var createParameter = BundleSerializer.Deserialize<ICalendarItemParameters>(result.SerializedParameters);
                await ((ICalendarDrawerViewModel)ViewModel).DeleteAttachmentFileAsync(createParameter, result.DeleteTargetFile.AttachmentFileId.Value);
            });
        }

	    protected override HorizontalCalendarViewModel CreateViewModel(IViewStateLifecycle lifecycle)
		{
			return new HorizontalCalendarViewModel(lifecycle);
		}

	    protected override void InitializeViewModel(HorizontalCalendarViewModel viewModel, Args args)
	    {
	        // Initialization is fire-and-forget. ShowDrawer picks Shown or Hidden as the starting
	        // drawer visibility.
	        viewModel.InitializeAsync(args.InitialDate, args.ShowDrawer ? DrawerVisibility.Shown : DrawerVisibility.Hidden).Forget();
	    }

        /// <summary>
        /// Pager adapter with one page per month, its count taken from the view model. Binding work
        /// is handed to a job queue rather than done inside OnBindViewHolder.
        /// </summary>
        private class Adapter : RecyclerPagerAdapter
        {
	        /// <summary>
	        /// Bind jobs are scheduled on TaskPoolScheduler.Default. The queue is disposed with the
	        /// adapter's lifetime.
	        /// </summary>
	        private readonly CancelableAsyncJobQueue _jobQueue = new CancelableAsyncJobQueue(TaskPoolScheduler.Default);

            /// <summary>
            /// Until this is set, OnBindViewHolder returns without binding, so pages created before
            /// initialization stay empty.
            /// </summary>
            private bool _pagerInitialized;
            private HorizontalCalendarFragment _fragment;
            private readonly int _height;

            public override int ItemCount => _fragment.ViewModel.MonthCount;

            public Adapter(HorizontalCalendarFragment fragment, ILifecycleOwner owner, int height) : base(owner)
            {
                _fragment = fragment;
                _height = height;
                _jobQueue.AddTo(LifetimeCleanable);
            }

            public void NotifyPageInitialized()
            {
                _pagerInitialized = true;
            }

            /// <summary>
            /// Reports a holder's page index to the pager. Holders of another type, or not bound,
            /// or with index -1 return PositionNone, so the pager treats them as gone.
            /// </summary>
            protected override int GetItemPosition(ViewHolder holder)
            {
                if (!(holder is PageViewHolder viewHolder))
                    return PositionNone;
                if (viewHolder.PageInfo == null)
                    return PositionNone;

                var index = viewHolder.PageInfo.PageIndex;
                if (index == -1)
                    return PositionNone;
                return index;
            }

            protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
            {
            }

            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                // Every holder gets the height captured when the adapter was built. A new height
                // produces a new adapter rather than resizing existing pages.
                return new PageViewHolder(this, parent, _height, _fragment.ProfilerSession);
            }

            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                if (!_pagerInitialized)
                    return;

                var typedHolder = (PageViewHolder)holder;
                // The page's cancellation token is taken on the calling thread before the job is
                // queued, then handed to BindAsync.
                var token = typedHolder.Prepare();
                _jobQueue.Enqueue(async _ =>
                {
                    // Page info is built from the bound position, so a holder bound at position 5
                    // reports 5 to GetItemPosition.
                    await typedHolder.BindAsync(new HorizontalCalendarPageInfo(position), _fragment.ViewModel, _fragment.CurrentTheme, _fragment, token);
                    return Unit.Default;
                });
            }

            public override void OnUnbindViewHolder(ViewHolder holder)
            {
                var pageViewHolder = (PageViewHolder) holder;
                pageViewHolder.Unbind();
            }

            /// <summary>
            /// Holder for one month page. Subscriptions for the current bind live in a
            /// SerialDisposable, so each new bind or unbind disposes those of the previous one.
            /// </summary>
            private class PageViewHolder : ViewHolder
            {
                private readonly SerialDisposable _disposable;

                /// <summary>
                /// Tag text is built from the index, for example "HorizontalCalendarFragment:5" for
                /// page 5.
                /// </summary>
                public static Java.Lang.String GetTag(int position)
                {
                    return new Java.Lang.String($"HorizontalCalendarFragment:{position}");
                }

                public HorizontalCalendarPageInfo PageInfo { get; private set; }

                public new HorizontalCalendarPage ItemView => (HorizontalCalendarPage)base.ItemView;

                public PageViewHolder(ILifecycleOwner owner, ViewGroup parent, int height, IProfilerSession profilerSession)
                    : base(owner, LayoutInflater.From(parent.Context).Inflate(Resource.Layout.horizontal_calendar_page, parent, false))
                {
                    _disposable = new SerialDisposable { }.AddTo(LifetimeCleanable);
                    ItemView.Initialize(height, profilerSession);
                }

				public CancellationToken Prepare()
				{
					return ItemView.Prepare();
				}

                public async Task BindAsync(
                    HorizontalCalendarPageInfo pageInfo,
                    HorizontalCalendarViewModel viewModel,
                    IThemeProvider themeProvider,
                    IPageOperator pageOperator,
                    CancellationToken token)
                {
                    // Assigning the new composite disposes the previous bind's subscriptions, so a
                    // recycled page does not forward its requests twice.
                    var disposable = new CompositeDisposable();
                    _disposable.Disposable = disposable;

					ItemView.Tag = GetTag(pageInfo.PageIndex);
                    PageInfo = pageInfo;

                    // Page requests for item creation, stamp edit and stamp delete are forwarded
                    // to the fragment through IPageOperator.
                    ItemView.ItemCreationRequested.SubscribeWeakWithLogging(x => pageOperator.ShowItemCreation(x)).AddTo(disposable);
                    ItemView.StampEditRequested.SubscribeWeakWithLogging(x => pageOperator.EditStamp(x)).AddTo(disposable);
                    ItemView.StampDeleteRequested.SubscribeWeakWithLogging(x => pageOperator.DeleteStamp(x)).AddTo(disposable);

                    // The page content itself is bound last, using the token that Prepare
                    // returned.
                    await ItemView.BindAsync(pageInfo, themeProvider, viewModel, token);
                }

                public void Unbind()
                {
                    // Setting null disposes the current subscriptions before the page view is
                    // cleaned.
                    _disposable.Disposable = null;
                    ItemView.Clean();
                }

                public override void Cleanup()
                {
                    base.Cleanup();

                    _disposable?.Dispose();
                }
            }
        }

		/// <summary>
		/// Bridges the bottom sheet and the calendar. It turns the sheet's slide offset into a
		/// bottom margin on the scroll view and reports sheet state changes to the view model,
		/// keeping the selected date and a cached margin limit.
		/// </summary>
		private class BottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
		{
			private readonly HorizontalCalendarFragment _fragment;
			private readonly CalendarDrawer _drawer;
			private readonly CalendarDrawerBottomSheetBehavior _behavior;

			/// <summary>
			/// _date is null while the drawer is hidden. _maxBottomMargin caches the limit for that
			/// date and is null when it cannot be computed.
			/// </summary>
			private UserDate? _date;
			private int? _maxBottomMargin;

			public BottomSheetCallback(HorizontalCalendarFragment fragment, CalendarDrawer drawer, CalendarDrawerBottomSheetBehavior behavior)
			{
				_fragment = fragment;
				_drawer = drawer;
				_behavior = behavior;
			}

			public override void OnSlide(View bottomSheet, float slideOffset)
			{
			    if (!_fragment.IsAttached())
			        return;

                // The filter follows the slide offset directly. The same method receives -1 when
                // the main tab is deselected.
                _fragment.SetCalendarFilter(2131296430, slideOffset);

			    // Without a date the cached limit is dropped. With a date it is computed lazily on
			    // the first slide that finds it empty.
			    if (!_date.HasValue)
			    {
			        _maxBottomMargin = null;
			    }
			    else if (!_maxBottomMargin.HasValue)
			    {
			        _maxBottomMargin = DetermineMaxBottomMargin(_date.Value);
			    }

                // A slide offset of -1 means the sheet is fully hidden, so the scroll view margin
                // returns to 0.
                if (slideOffset <= -1f)
				{
					_fragment.RaiseScrollView(0);
				}
				else
				{
					var topMargin = _fragment.GetTabTopMarginOrNull() ?? 0;
					// The margin is max(0, min(limit + top, PeekHeight × (1 + offset) + extended)
					// − top), with no limit when it is null. With peek 300, offset 0, extended 40,
					// top 20 and limit 500, this gives min(520, 340) − 20 = 320.
					_fragment.RaiseScrollView(Math.Max(0, Math.Min(_maxBottomMargin + topMargin ?? int.MaxValue, (int)(_behavior.PeekHeight * (1 + slideOffset)) + _fragment.Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.horizontal_calendar_extended_height)) - topMargin));
				}
			}

			/// <summary>
			/// The sheet state is mirrored into the view model's drawer state.
			/// </summary>
			public override void OnStateChanged(View bottomSheet, int newState)
			{
			    if (!_fragment.IsAttached())
			        return;

				switch ((BottomSheetState)newState)
				{
					case BottomSheetState.Expanded:
						// While expanded, SkipCollapsed makes a downward drag go straight to
						// hidden. Collapsing or hiding clears it again.
						_behavior.SkipCollapsed = true;
						_fragment.ViewModel.UpdateDrawerState(new DrawerState(_date, DrawerVisibility.Expanded));
						break;
					case BottomSheetState.Collapsed:
						_behavior.SkipCollapsed = false;
						_fragment.ViewModel.UpdateDrawerState(new DrawerState(_date, DrawerVisibility.Shown));
						break;
					case BottomSheetState.Hidden:
						_behavior.SkipCollapsed = false;
						_fragment.ViewModel.UpdateDrawerState(DrawerState.Hidden);
						break;
				}
			}

			/// <summary>
			/// Shows the drawer for a date. It hides the activity's persistent sheet, recomputes
			/// the margin limit for the new date, then updates the drawer and its peek height in a
			/// posted step.
			/// </summary>
			public async Task ShowAsync(UserDate date, bool isExpanded)
			{
			    if (!_fragment.IsAttached())
			        return;

                _fragment.RequireMainTabActivity().HidePersistentBottomSheetAsync().Forget();

				var animationFrom = _maxBottomMargin;

				_maxBottomMargin = DetermineMaxBottomMargin(date);

                // The limit is animated only when it grows between two known values, for example
                // 200 to 400 over 200 ms. Otherwise the next OnSlide applies the new limit.
                if (animationFrom != null && _maxBottomMargin != null && animationFrom < _maxBottomMargin)
				{
					var animation = ValueAnimator.OfFloat(animationFrom.Value, _maxBottomMargin.Value);
					animation.Update += (sender, e) => { _fragment.RaiseScrollView((int)e.Animation.AnimatedValue); };
					animation.SetDuration(200).Start();
				}

				// The date is stored before the posted step so that OnSlide calls from it already
				// use the new date.
				_date = date;

				await _drawer.PostAsync(async () =>
				{
				    if (!_fragment.IsAttached())
				        return;

					_drawer.Update(date);

					// The peek height comes from the current page's layout. When it cannot be
					// measured, the old peek height stays and a warning is logged.
					var height = await DetermineMinHeightAsync();

                    if (height.HasValue)
						_behavior.PeekHeight = height.Value;
				    else
                        Logger.Warn($"Drawer の高さを算出できませんでした。");

                    if (!_fragment.IsAttached())
                        return;

					// When the sheet is already in the requested state, assigning State would not
					// move it, so OnSlide is called with 0 or 1 to reapply the margin. Otherwise
					// the state change drives the callbacks.
					if(_behavior.State == BottomSheetState.Collapsed && !isExpanded)
						OnSlide(_drawer, 0f);
					else if(_behavior.State == BottomSheetState.Expanded && isExpanded)
						OnSlide(_drawer, 1f);
					else
						_behavior.State = isExpanded ? BottomSheetState.Expanded : BottomSheetState.Collapsed;
				});

				// Peek height is the distance from the bottom of the first week to the bottom of
				// the month's last date, plus the extended height and the tab margin. For example
				// 900 − 150 + 40 + 0 = 790.
				async Task<int?> DetermineMinHeightAsync()
				{
				    if (!_fragment.IsAttached())
				        return null;

				    var page = _fragment._adapter.GetViewHolderOrNull(_fragment.Pager.CurrentItem)?.ItemView as HorizontalCalendarPage;
				    if (page == null)
				        return null;

				    // Waits for the page to report it is bound. If the sequence ends without a
				    // true value, no height is returned.
				    if (!await page.IsBound.FirstOrDefaultAsync(x => x))
				        return null;

				    if (!_fragment.IsAttached())
				        return null;

				    var sizeProvider = page.SizeProvider;
				    if (sizeProvider == null)
				        return null;

				    var term = _fragment.ViewModel.CurrentPageInfo.Value.GetTerm();
				    return sizeProvider.GetRect(((IEnumerable<UserDate>)term).Last()).Bottom
				        - sizeProvider.GetRect(term.TakeByWeek(1).Last()).Bottom
				        + _fragment.Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.horizontal_calendar_extended_height)
				        + (_fragment.GetTabTopMarginOrNull() ?? 0);
				}
			}

			/// <summary>
			/// Clears the date and cached limit, hides the sheet unless it is already hidden, and
			/// empties the drawer. It finishes synchronously.
			/// </summary>
			public Task HideAsync()
			{
				_date = null;
				_maxBottomMargin = null;

				if (_behavior.State != BottomSheetState.Hidden)
					_behavior.State = BottomSheetState.Hidden;

				_drawer.Clean();
				return Task.CompletedTask;
			}

			public void UpdateDrawer()
			{
				_drawer.RequestUpdateItems();
			}

		    /// <summary>
		    /// Limits how far the scroll view is raised so the selected date's week stays visible.
		    /// With seven days per week, a 42-day term and the date at index 24, weekIndex is 3 and
		    /// weekCount is 6. That gives min(3, 4) − 1 = 2, and the limit is measured from the top
		    /// of the term to that week's bottom.
		    /// </summary>
		    private int? DetermineMaxBottomMargin(UserDate date)
		    {
                var sizeProvider = (_fragment._adapter.GetViewHolderOrNull(_fragment.ViewModel.CurrentPageInfo.Value.PageIndex)?.ItemView as HorizontalCalendarPage)?.SizeProvider;
                if (sizeProvider == null)
                    return null;

                var term = _fragment.ViewModel.CurrentPageInfo.Value.GetTerm();
                var weekIndex = term.IndexOf(date) / DayOfWeekExtensions.Count;
                var weekCount = term.Count / DayOfWeekExtensions.Count;
                if (weekIndex < 0)
                    return null;

                var bottomMarginWeek = Math.Min(weekIndex, weekCount - _remainingWeekCount) - 1;
                // A date in the first week gives −1, and then the limit is 0.
                return bottomMarginWeek < 0 ? 0 : sizeProvider.GetRect(term.TakeByWeek(bottomMarginWeek).First()).Bottom - sizeProvider.GetRect(((IEnumerable<UserDate>)term).First()).Top;
            }
		}

        /// <summary>
        /// Looks up the views and wires the drag listener and bottom sheet callback. SetupView and
        /// the drawer subscriptions depend on these being set.
        /// </summary>
        private void OnViewCreated()
        {
            ScrollView = View.FindById<ScrollView>(2131296435);
            Pager = View.FindById<ViewPager>(2131296433);
            BackToToday = View.FindById<BackToToday>(2131296425);
            ContentArea = View.FindById<LayoutNotificationFrameLayout>(2131296427);
            PaddingTargets = new []
            {
                View.FindById<View>(2131296428),
                View.FindById<View>(2131296426)
            };

            _dragListener = new ObservableDragListener();

            _drawer = View.FindById<CalendarDrawer>(2131296429);

            this.InitializeDrawerView(this);

            DragListenerView?.SetOnDragListener(_dragListener);
            // Any page swipe or vertical scroll drops the current stamp selection.
            Pager.PageScrolled += (s, e) => ViewModel.DeselectStamp();
            ScrollView.ScrollChange += (s, e) => ViewModel.DeselectStamp();

            var view = View.FindById<CalendarDrawer>(2131296429);
            var behavior = CalendarDrawerBottomSheetBehavior.From(view);
            _bottomSheetCallback = new BottomSheetCallback(this, view, behavior);
            behavior.AddBottomSheetCallback(_bottomSheetCallback);

            // Bottom padding equal to the tab top margin is applied only when it differs from the
            // current padding.
            var topMargin = GetTabTopMarginOrNull();
            if (topMargin != null)
            {
                foreach (var target in PaddingTargets)
                {
                    if (target.PaddingBottom != topMargin)
                        target.SetPadding(0, 0, 0, topMargin.Value);
                }
            }
        }

	    protected override void SetupView(HorizontalCalendarViewModel viewModel, View view)
		{
		    if (!this.IsAttached())
                return;

            var pager = Pager;
            Drawer.SetViewModel(viewModel);

			// Header labels come from the view model's first week, index 0 through 6, written in
			// order into the seven header TextViews.
			var firstWeek = viewModel.FirstWeek;

		    void setDayOfWeek(int index, TextView textView)
			{
				var date = firstWeek[index];
				var dayOfWeek = date.DayOfWeek;
				textView.Text = dayOfWeek.ToShortName();
				textView.SetTextColor(dayOfWeek.GetAndroidColor(KnownColors.SecondaryBlack.ToAndroidColor()));
			}

			setDayOfWeek(0, View.FindById<TextView>(2131296437));
			setDayOfWeek(1, View.FindById<TextView>(2131296438));
			setDayOfWeek(2, View.FindById<TextView>(2131296439));
			setDayOfWeek(3, View.FindById<TextView>(2131296440));
			setDayOfWeek(4, View.FindById<TextView>(2131296441));
			setDayOfWeek(5, View.FindById<TextView>(2131296442));
			setDayOfWeek(6, View.FindById<TextView>(2131296443));

            // The pager is rebuilt for each distinct content height. Previous pager subscriptions
            // are cleared, heights are applied, a new adapter is attached, and the current page is
            // restored and resubscribed.
            ContentArea.CurrentRect.Select(x => x.Height())
                .DistinctUntilChanged()
                .SubscribeWeakWithLogging(height =>
                {
                    if (View == null)
                        return;

                    _pagerCleanable.Clear();

		            var pagerPaddingView = View.FindById<FrameLayout>(2131296434);
		            var npl = pagerPaddingView.LayoutParameters;
		            npl.Height = height;
		            pagerPaddingView.LayoutParameters = npl;
                    pagerPaddingView.SetMinimumHeight(height);
                    npl = pager.LayoutParameters;
		            npl.Height = height;
		            pager.LayoutParameters = npl;
                    pager.SetMinimumHeight(height);
                    // Keeps two pages on each side of the current one alive.
                    pager.OffscreenPageLimit = 2;

		            _adapter = new Adapter(this, _pagerLifecycleOwner, height);
                    if (ViewModel.CurrentPageInfo.Value.PageIndex <= 4)
                        _adapter.NotifyPageInitialized(); // 期間外の日時に初期化された場合、日付の補正処理が間に合わないため
		            pager.Adapter = _adapter;
                    _adapter.NotifyPageInitialized();
                    // The current page is restored without animation.
                    pager.SetCurrentItem(ViewModel.CurrentPageInfo.Value.PageIndex, false);

                    void addPageSelected(System.EventHandler<ViewPager.PageSelectedEventArgs> h) => pager.PageSelected += h;
                    void removePageSelected(System.EventHandler<ViewPager.PageSelectedEventArgs> h) => pager.PageSelected -= h;
                    // The current index is prepended so OnPageChanged runs once for the restored
                    // page before any swipe.
                    Observable.FromEventPattern<ViewPager.PageSelectedEventArgs>(addPageSelected, removePageSelected)
                        .Select(x => x.EventArgs.Position)
                        .Prepend(viewModel.CurrentPageInfo.Value.PageIndex)
                        .SubscribeWeakWithLogging(x =>
                        {
                            var pageInfo = new HorizontalCalendarPageInfo(x);
                            OnPageChanged(pageInfo);
                        })
                        .AddTo(_pagerCleanable);

                    // Drawer state is applied only while the fragment is running. CombineLatest
                    // reapplies the latest state when running becomes true again.
                    viewModel.DrawerState.CombineLatest(IsRunning, (state, isRunning) => (state, isRunning))
                        .Where(x => x.isRunning)
                        .SubscribeWeakWithLogging(x => UpdateDrawerState(x.state))
                        .AddTo(_pagerCleanable);
                })
                .AddTo(SetupViewCleanable);

            // A move on the scroll view or the pager hides the drawer through the view model.
            Observable.FromEventPattern<View.TouchEventArgs>(h => ScrollView.Touch += h, h => ScrollView.Touch -= h)
                .Merge(Observable.FromEventPattern<View.TouchEventArgs>(h => Pager.Touch += h, h => Pager.Touch -= h))
                .Select(x => x.EventArgs)
                .SubscribeWeakWithLogging(x =>
                {
                    var action = x.Event?.Action;
                    if (action == MotionEventActions.Move)
                        ViewModel.UpdateDrawerState(DrawerState.Hidden);

                    // 親ビューの Touch イベントを無視する設定のため他のハンドラを呼び出す
                    x.Handled = false;
                })
                .AddTo(SetupViewCleanable);

            // ツールバー上のオーバーレイ押下でドロワーを閉じる
            RequireMainTabActivity().ToolbarOverlayClicked.SubscribeWeakWithLogging(a => _bottomSheetCallback.HideAsync().Forget()).AddTo(SetupViewCleanable);

            // The button moves to today's date from the application clock.
            BackToToday.ClickAdObservable
                .SubscribeAsViewAction(this, a => MoveTo(GarvivikApplication.Current.Clock.Now().UserDate))
                .AddTo(SetupViewCleanable);

		    // Only drags whose local state is a DraggingStampView are handled.
		    _dragListener.Dragging.SubscribeWeakWithLogging(x =>
		    {
                if (x.LocalState is DraggingStampView dragView)
                    OnStampDragging(x, dragView);
            }).AddTo(SetupViewCleanable);

            // The current value is skipped. Afterwards, whenever the persistent sheet leaves the
            // hidden state, the drawer is hidden, while ShowAsync hides the persistent sheet in
            // turn.
            RequireMainTabActivity().PersistentBottomSheetState.SkipLatestValueOnSubscribe().Where(x => x != BottomSheetState.Hidden)
                .SubscribeWeakWithLogging(x => _bottomSheetCallback.HideAsync().Forget()).AddTo(SetupViewCleanable);
        }

		/// <summary>
		/// Reapplies padding, re-syncs the page and refreshes the drawer items when the fragment is
		/// entered again.
		/// </summary>
		protected override void OnEnteredImpl()
        {
            var topMargin = GetTabTopMarginOrNull();
            if (topMargin != null)
            {
                foreach (var target in PaddingTargets)
                {
                    if (target.PaddingBottom != topMargin)
                        target.SetPadding(0, 0, 0, topMargin.Value);
                }
            }

            var pageInfo = ViewModel.CurrentPageInfo.Value;
            // タブ切り替えの状態復元の時に呼び出された場合、アダプタ起因のページチェンジイベントが発行されないため、強制的に発行する
            if (Pager.CurrentItem == pageInfo.PageIndex)
                OnPageChanged(pageInfo);
            else
                Pager.SetCurrentItem(ViewModel.CurrentPageInfo.Value.PageIndex, false);

            _bottomSheetCallback.UpdateDrawer();
        }

        protected override void OnLeavingImpl()
		{
			ViewModel.DeselectStamp();
		}

		public override void OnMainAction()
		{
			// The new item is created for the drawer's selected date, or today when none is
			// selected.
			ViewModel.DeselectStamp();

			var today = GarvivikApplication.Current.Clock.Now().UserDate;
			var date = ViewModel.DrawerState.Value.SelectedDate ?? today;
			var parameter = CalendarItemCreation.FromCenterAction(date, true);
			parameter.ToCreationParameter().ShowAsyncIfAttached(this, Context).Forget();
		}

		public override void OnMainTabSelected()
	    {
	        base.OnMainTabSelected();

            UpdateDrawerState(ViewModel.DrawerState.Value);
	    }

        public override void OnMainTabDeselected()
        {
            base.OnMainTabDeselected();

            ViewModel.DeselectStamp();

            // While the drawer is visible, the filter is reset with the hidden offset of -1.
            if (ViewModel.DrawerState.Value.Visibility != DrawerVisibility.Hidden)
                SetCalendarFilter(2131296430, -1f);
        }

        public override void OnOutsiderTransition(BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions.CalendarTransitionOptions options)
		{
            async Task transitAsync()
            {
                // Waits for the first content rect, which is also what triggers the pager build in
                // SetupView.
                await ContentArea.CurrentRect.FirstAsync();

                if (options.CurrentDate is {} date)
                    ViewModel.UpdateMonthWithCurrentDate(date);
                if (options.ShowDrawer is {} showDrawer)
                {
                    ViewModel.UpdateDrawerState(new DrawerState(options.CurrentDate, showDrawer ? DrawerVisibility.Shown : DrawerVisibility.Hidden));
                }
            }

            transitAsync().Forget();
        }

		/// <summary>
		/// On the same month, only the drawer's selected date changes, and only when the drawer is
		/// open with a date. Otherwise the pager switches months and the drawer is hidden.
		/// </summary>
		public override void MoveTo(UserDate dateInterested)
		{
			var currentPageIndex = Pager.CurrentItem;
			var nextPageIndex = HorizontalCalendarPageInfo.FromMonth(dateInterested.ToMonth()).PageIndex;

			if (currentPageIndex == nextPageIndex)
			{
			    var state = ViewModel.DrawerState.Value;

			    if (state.Visibility == DrawerVisibility.Hidden)
			        return;
                if (state.SelectedDate == null)
                    return;

			    ViewModel.UpdateDrawerState(state.WithSelectedDate(dateInterested));
				return;
			}

			// The switch is animated only for nearby pages: 10 to 12 animates, while 10 to 13
			// jumps.
			Pager.SetCurrentItem(nextPageIndex, Math.Abs(nextPageIndex - currentPageIndex) < 3);
			ViewModel.UpdateDrawerState(DrawerState.Hidden);
		}

        /// <summary>
        /// A null page is ignored. The view model's month is set to the page's first date, and the
        /// back-to-today button is hidden only on today's month.
        /// </summary>
        private void OnPageChanged(HorizontalCalendarPageInfo pageTo)
        {
            if (pageTo == null)
                return;

            var today = GarvivikApplication.Current.Clock.Now().UserDate;
            ViewModel.UpdateMonthWithCurrentDate(pageTo.GetMonth().FirstDate);

            var batv = BackToToday;
            if (pageTo.GetMonth() == today.ToMonth())
                batv.Hide(true);
            else
                batv.Show(true, true);
        }

        /// <summary>
        /// Handles drag events over the current page and does nothing while that page has no size
        /// provider.
        /// </summary>
        private void OnStampDragging(DragEvent e, DraggingStampView dragTarget)
        {
            var page = _adapter.GetViewHolderOrNull(Pager.CurrentItem)?.ItemView as HorizontalCalendarPage;
            if (page?.SizeProvider == null)
                return;

            switch (e.Action)
            {
                // On drop, the position is converted into page coordinates. A drop outside the
                // vertical bounds deselects the stamp. Otherwise the date and stamp position are
                // resolved and the drag payload is read from the intent.
                case DragAction.Drop:
                {
                    var positionInfo = GetPositionInfoOrNull();
                    if (positionInfo == null)
                        return;

                    var (x, y) = positionInfo.Value;
                    if (!IsInsideOfPage(x, y))
                    {
                        ViewModel.DeselectStamp();
                        return;
                    }

                    var clipDataItem = e.ClipData?.GetItemAt(0);
                    // Adding ScrollY turns the visible y into content y, for example 120 + 300 =
                    // 420.
                    var adornerLocation = new AdornerLocation(x, y + ScrollView.ScrollY);
                    var date = page.SizeProvider.GetDate(adornerLocation);
                    var dayRect = page.SizeProvider.GetRect(date);
                    var stampPosition = dayRect.GetStampPosition(adornerLocation);
                    var dragging = clipDataItem.Intent?.Get<IDraggingStamp>("DraggingStamp");

                    switch (dragging)
                    {
                        // A new stamp is created at the drop point and then selected there on the
                        // main thread. If creation returns null, nothing is selected.
                        case DraggingStampCreation creation:
                            InvokeViewAction(async () =>
                            {
                                var standaloneStamp = await ViewModel.CreateAndAddStandaloneStampAsync(
                                        creation.StampId,
                                        date,
                                        stampPosition);
                                if (standaloneStamp == null)
                                    return;

                                await UIDispatcher.OnMainThread();
                                page.SelectStamp(standaloneStamp, adornerLocation);
                            });
                            break;
                        // The stamp is moved directly, or a list of scopes is returned. When a
                        // choice is required, the move-scope dialog opens and its result is
                        // handled in the constructor.
                        case DraggingStampMovement movement:
                            InvokeViewAction(async () =>
                            {
                                var selectableScopes = await ViewModel.MoveStampOrSelectableScopesAsync(
                                    movement.StampIdKey,
                                    date,
                                    stampPosition);

                                await UIDispatcher.OnMainThread();
                                selectableScopes.DisplayMessageIfNeeded(this);

                                if (selectableScopes.IsSucceeded && selectableScopes.Data.RequireSelection)
                                {
                                    var param = new StampMoveSelectionDialog.Parameters
                                    {
                                        StampIdKey = movement.StampIdKey,
                                        Date = date,
                                        Position = stampPosition,
                                        Scopes = selectableScopes.Data.SelectableScopes
                                    };
                                    await StampMoveSelectionDialog.Create(param).ShowAsync(this);
                                }
                                else
                                {
                                    ViewModel.DeselectStamp();
                                }
                            });
                            break;
                        // Any other payload, including a missing one, throws.
                        default:
                            throw new InvalidOperationException($"次の {nameof(IDraggingStamp)} からドロップされたスタンプを取得できません: {dragging?.GetType().FullName}");
                    }
                    break;
                }
                case DragAction.Ended:
                {
                    if (!e.Result)
                        ViewModel.DeselectStamp(); // 他のビューにドロップした場合や、ドロップ無しで Ended になる時はキャンセル扱いになる
                    break;
                }
                case DragAction.Exited:
                {
                    dragTarget.SetShowBorder(false);
                    break;
                }
                case DragAction.Started:
                {
                    // The Drag selection StartStampDraggingAsync has just set for this drag stays.
                    if (page.ViewModel.SelectedStamp.Value?.SelectionType != StampSelectionType.Drag)
                        ViewModel.DeselectStamp();
                    UpdateShowBorderOrNull();
                    break;
                }
                case DragAction.Location:
                {
                    UpdateShowBorderOrNull();
                    break;
                }
            }

            return;

            (int X, int Y)? GetPositionInfoOrNull()
            {
                var dragContainerInfo = DragListenerView;
                if (dragContainerInfo == null)
                    return null;

                var dragContainerInfoRect = new Rect();
                dragContainerInfo.GetGlobalVisibleRect(dragContainerInfoRect);

                var pageRect = new Rect();
                page.GetGlobalVisibleRect(pageRect);

                var left = pageRect.Left - dragContainerInfoRect.Left;
                var top = pageRect.Top - dragContainerInfoRect.Top;
                return dragTarget.ConvertToDropPosition((int)e.GetX() - left, (int)e.GetY() - top);
            }

            // Only the vertical range of the scroll view is checked. The x value is not tested.
            bool IsInsideOfPage(int x, int y)
            {
                if (y < 0)
                    return false;

                if (y > ScrollView.Height)
                    return false;
                
                return true;
            }
            
            // The drag view's border is shown only while the position is inside the page.
            void UpdateShowBorderOrNull()
            {
                var positionInfo = GetPositionInfoOrNull();
                if (!positionInfo.HasValue)
                {
                    dragTarget.SetShowBorder(false);
                    return;
                }

                var (x, y) = positionInfo.Value;
                dragTarget.SetShowBorder(IsInsideOfPage(x, y));
            }
        }

		/// <summary>
		/// Placing starts on the current page only. If no holder exists, the call is ignored, and
		/// the placement task is not awaited.
		/// </summary>
		void IStampPlaceableFragment.StartStampPlacing(GarvivikStamp stamp, CancellationToken token)
		{
			var page = (_adapter.GetViewHolderOrNull(Pager.CurrentItem)?.ItemView as HorizontalCalendarPage);
			if (page == null)
				return;

			page.StartStampPlacingAsync(stamp);
		}

	    /// <summary>
	    /// Implemented by the fragment so page holders can forward item creation, edit and delete
	    /// requests from their pages.
	    /// </summary>
	    private interface IPageOperator
	    {
	        void ShowItemCreation(ICalendarItemCreationParameter parameter);

            void EditStamp(Stamp stamp);

            void DeleteStamp(Stamp stamp);
	    }

        /// <summary>
        /// A selected date shows the drawer, expanded only for the Expanded visibility. No date
        /// hides it.
        /// </summary>
        private void UpdateDrawerState(DrawerState state)
        {
            if (state.SelectedDate.HasValue)
                _bottomSheetCallback.ShowAsync(state.SelectedDate.Value, state.Visibility == DrawerVisibility.Expanded).Forget();
            else
                _bottomSheetCallback.HideAsync().Forget();
        }

        /// <summary>
        /// The bottom margin is set, then after the posted layout pass the scroll view scrolls by
        /// the same amount so the content moves up together with the margin.
        /// </summary>
        private void RaiseScrollView(int bottomMargin)
        {
            var lp = (FrameLayout.LayoutParams)ScrollView.LayoutParameters;
            lp.BottomMargin = bottomMargin;
            ScrollView.LayoutParameters = lp;
            ScrollView.Post(() =>
            {
                ScrollView.ScrollTo(0, lp.BottomMargin);
            });
        }

        void IPageOperator.ShowItemCreation(ICalendarItemCreationParameter parameter)
        {
            InvokeViewAction(() =>
            {
                // The stamp selection is cleared before the creation screen opens.
                ViewModel.DeselectStamp();
                return parameter.ShowAsyncIfAttached(this, Context);
            });
        }

        /// <summary>
        /// Creation parameters open the creation screen, and otherwise edit parameters open
        /// ScheduleEditActivity with request code 0. When neither is present, nothing happens.
        /// </summary>
        void IPageOperator.EditStamp(Stamp stamp)
        {
            InvokeViewAction(async () =>
            {
                var result = ViewModel.GetStampEditParameters(stamp);
                if (result.CreateParameters != null)
                {
                    await result.CreateParameters.ToCreationParameter().ShowAsyncIfAttached(this, Context);
                }
                else if(result.EditParameters != null)
                {
                    this.StartActivityForResultIfAttached<ScheduleEditActivity>(
                        ScheduleEditActivity.Args.Create(result.EditParameters),
                        0);
                }
            });
        }

        /// <summary>
        /// Loads the delete target first. If confirmation is required, the confirmation dialog
        /// opens, and its handler may chain into scope selection. Otherwise the selection dialog
        /// opens only when a scope must be chosen.
        /// </summary>
        void IPageOperator.DeleteStamp(Stamp stamp)
        {
            InvokeViewAction(async () =>
            {
                // 削除対象のスケジュールやタスク情報を読み込み、確認を行うかを取得する
		        var deleteResult = await ViewModel.TryDeleteStampAsync(stamp);

		        await UIDispatcher.OnMainThread();
                deleteResult.DisplayMessageIfNeeded(this);

                if (!deleteResult.IsSucceeded)
                    return;

		        var parameter = deleteResult.Data;
                if (parameter.RequireDeleteConfirmation)
                {
                    var param = new StampDeleteConfirmationDialog.Parameters
                    {
                        StampIdKey = parameter.StampIdKey,
                        OriginDate = parameter.OriginDate,
                        RequireSelection = parameter.Options.RequireSelection,
                        SelectableScopes = parameter.Options.SelectableScopes
                    };
                    await StampDeleteConfirmationDialog.Create(param).ShowAsync(this);
                }
                else
                {
                    if (parameter.Options.RequireSelection)
                    {
                        var param = new StampDeleteSelectionDialog.Parameters
                        {
                            StampIdKey = parameter.StampIdKey,
                            OriginDate = parameter.OriginDate,
                            Scopes = parameter.Options.SelectableScopes
                        };
                        await StampDeleteSelectionDialog.Create(param).ShowAsync(this);
                    }
                }
            });
        }
    }
}
