/*
 * Shows a bottom sheet of stamps. A tab layout sits over a view pager that cannot be swiped, and
 * each pager page holds a horizontally paged grid of stamps. Holding a stamp briefly, or dragging
 * it mostly vertically, passes it to the activity's current content for placement. Pager page 0 is
 * history, the following pages map to the view model's stamp sets in order, and the final page
 * opens the stamp shop instead of showing stamps. The view-created handler builds
 * `_stampSetAdapter`, which `SetupView` then relies on to refresh pages, restore the selected set,
 * load tab icons and possibly show a tutorial. The schedule and task buttons hide the sheet and
 * publish a `Result` through `OnResult`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Graphics.Drawables.Shapes;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.BottomSheet;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Stamps;
using Garvivik.Shared;
using Garvivik.Shared.Linq;
using MessagePack;
using AndroidFragment = AndroidX.Fragment.App.Fragment;
using ViewPager = AndroidX.ViewPager.Widget.ViewPager;

namespace Garvivik.Client.Droid.Views
{
    public class StampPlacementFragment
        : ViewModelFragmentBase<StampPlacementFragment.Args, StampPlacementViewModel>, IMainTabBottomSheetFragment
    {
        /// <summary>
        /// The integer keys fix each property's position in MessagePack's array form, so
        /// renumbering or reusing a key changes how stored args are read back.
        /// </summary>
        [MessagePackObject(keyAsPropertyName: false)]
        public class Args : FragmentArgs<StampPlacementFragment>
        {
            [Key(0)]
            public StampPlacementViewModel.CreationState CreationState { get; set; }

            /// <summary>
            /// When set, `GetCallback` returns a `Callback` that keeps this view clear of the
            /// sheet; when null, no callback is supplied.
            /// </summary>
            [Key(1)]
            [IdRes]
            public int? AdjustTargetId { get; set; }
        }

        /// <summary>
        /// Emitted through `OnResult` when the user picks schedule or task instead of placing a
        /// stamp.
        /// </summary>
        public class Result : IMainTabBottomSheetResult
        {
            [NotNull]
            public CalendarItemCreationViewModel.ICreationArgs CreationArgs { get; }

            public Result([NotNull] CalendarItemCreationViewModel.ICreationArgs creationArgs)
            {
                CreationArgs = creationArgs;
            }
        }

        /// <summary>
        /// Keeps the bottom padding of the target view equal to the amount the sheet overlaps it,
        /// recomputed on every slide and state change.
        /// </summary>
        private class Callback : BottomSheetBehavior.BottomSheetCallback
        {
            private readonly int _adjustTargetId;

            public Callback(int adjustTargetId)
            {
                _adjustTargetId = adjustTargetId;
            }

            public override void OnSlide(View bottomSheet, float newState) =>
                UpdateContentPadding(bottomSheet);

            public override void OnStateChanged(View bottomSheet, int newState)
            {
                // A hidden sheet leaves the padding from the last update untouched.
                if (newState == BottomSheetBehavior.StateHidden)
                    return;

                UpdateContentPadding(bottomSheet);
            }

            private void UpdateContentPadding(View bottomSheet)
            {
                // The target is looked up through the activity on every call, and a missing
                // context, activity or view makes the update a no-op.
                var adjustTarget = bottomSheet.Context?.GetGarvivikActivity()?.FindViewById(_adjustTargetId);

                if (adjustTarget == null)
                    return;

                var adjustTargetRect = new Rect();
                var bottomSheetRect = new Rect();

                adjustTarget.GetGlobalVisibleRect(adjustTargetRect);
                bottomSheet.GetGlobalVisibleRect(bottomSheetRect);

                // Both rects are in global screen coordinates. For example, a target bottom of
                // 1800 with the sheet top at 1200 gives 600 padding. A sheet below the target
                // gives a negative overlap, which is clamped to 0.
                adjustTarget.SetPadding(0, 0, 0, Math.Max(0, adjustTargetRect.Bottom - bottomSheetRect.Top));
            }
        }

        private class StampAdapter : CleanableRecyclerViewAdapter
        {
            private class StampPageViewHolder : RecyclerViewViewHolder
            {
                /// <summary>
                /// Sorts touches into tap, fling, horizontal scroll, a hold of `_longTapSeconds`,
                /// and a mostly vertical drag; only the hold and the vertical drag start stamp
                /// placement.
                /// </summary>
                private class StampViewGestureListener : Java.Lang.Object, GestureDetector.IOnGestureListener
                {
                    private readonly MainTabActivity _activity;
                    private readonly LockableRecyclerView _paletteView;
                    private readonly Func<GarvivikStamp> _stamp;
                    /// <summary>
                    /// Replaced on every touch down; cancelling it stops the pending hold timer
                    /// from starting placement.
                    /// </summary>
                    private CancellationTokenSource _longTapCancellationTokenSource;
                    private const double _longTapSeconds = 0.15;
                    /// <summary>
                    /// Its token goes to `StartStampPlacing`; a single tap cancels it and installs
                    /// a fresh one, so later placements get an uncancelled token.
                    /// </summary>
                    private CancellationTokenSource _stampCancellationTokenSource = new CancellationTokenSource();

                    public StampViewGestureListener(
                        [NotNull] MainTabActivity activity,
                        [NotNull] LockableRecyclerView paletteView,
                        [NotNull] Func<GarvivikStamp> stamp)
                    {
                        _activity = activity;
                        _paletteView = paletteView;
                        _stamp = stamp;
                    }

                    public bool OnDown(MotionEvent e)
                    {
                        // Palette scrolling is switched off while a press may turn into a hold. It
                        // is switched back on by fling, tap, scroll, or by the hold timer firing.
                        _paletteView.ScrollingEnabled = false;
                        _longTapCancellationTokenSource = new CancellationTokenSource();

                        var token = _longTapCancellationTokenSource.Token;

                        // After 0.15 seconds on the UI dispatcher, placement starts unless a tap,
                        // fling or scroll has cancelled the token in the meantime.
                        UIDispatcher.DispatchAndForget(
                            () =>
                            {
                                if (token.IsCancellationRequested)
                                    return;

                                _paletteView.ScrollingEnabled = true;
                                StartPlacingStamp();
                            },
                            TimeSpan.FromSeconds(_longTapSeconds));

                        return true;
                    }

                    public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
                    {
                        _longTapCancellationTokenSource?.Cancel();
                        _paletteView.ScrollingEnabled = true;

                        // Returning false leaves the fling unconsumed.
                        return false;
                    }

                    public void OnShowPress(MotionEvent e)
                    {
                    }

                    public bool OnSingleTapUp(MotionEvent e)
                    {
                        _longTapCancellationTokenSource?.Cancel();
                        // Cancels the token handed to any placement already started from this
                        // cell, then renews the source for the next one.
                        _stampCancellationTokenSource.Cancel();
                        _stampCancellationTokenSource = new CancellationTokenSource();
                        _paletteView.ScrollingEnabled = true;

                        return false;
                    }

                    public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
                    {
                        _longTapCancellationTokenSource?.Cancel();
                        _paletteView.ScrollingEnabled = true;

                        // Placement starts only when this step has some vertical movement and at
                        // most 20 units of horizontal movement. For example, dx 5 and dy 3 starts
                        // placing, while dx 30 returns false and the palette scrolls horizontally.
                        if (!(0 < Math.Abs(distanceY)) || !(Math.Abs(distanceX) <= 20))
                            return false;

                        StartPlacingStamp();
                        return true;
                    }

                    public void OnLongPress(MotionEvent e)
                    {
                    }

                    /// <summary>
                    /// Does nothing unless the activity's current content implements
                    /// `IStampPlaceableFragment`. The stamp is read through the delegate at this
                    /// moment, so it reflects the page's latest bind.
                    /// </summary>
                    private void StartPlacingStamp() =>
                        (_activity.CurrentContent as IStampPlaceableFragment)
                        ?.StartStampPlacing(_stamp(), _stampCancellationTokenSource.Token);
                }

                private readonly MainTabActivity _activity;
                private readonly LockableRecyclerView _paletteView;

                /// <summary>
                /// Holds the cancellations of image loads started by the current `Bind`; clearing
                /// it cancels them.
                /// </summary>
                private readonly CompositeDisposable _stampImageLoadDisposable = new CompositeDisposable();

                private IReadOnlyList<FrameLayout> _stampClickableViews;
                private IReadOnlyList<ImageView> _stampImageViews;
                private IReadOnlyList<GarvivikStamp> _stamps;

                public StampPageViewHolder(
                    [NotNull] MainTabActivity activity,
                    [NotNull] ILifecycleOwner owner,
                    [NotNull] LockableRecyclerView paletteView,
                    [NotNull] ViewGroup parent) : base(owner, parent, Resource.Layout.stampPage)
                {
                    _activity = activity;
                    _paletteView = paletteView;

                    // Cells are the `FrameLayout` children of the container in layout order. Image
                    // views are collected from the cells in that same order, so the same index
                    // refers to the same cell while each cell holds one `ImageView`.
                    _stampClickableViews = ItemView
                        .FindById<ViewGroup>(Resource.Id.stampPage_stampContainer)
                        .EnumerateChildren()
                        .OfType<FrameLayout>()
                        .ToArray();

                    _stampImageViews = _stampClickableViews
                        .SelectMany(x => x.EnumerateChildren().OfType<ImageView>())
                        .ToArray();

                    // One detector per cell is made once, here. The lambda reads `_stamps[i]` at
                    // gesture time, so rebinding changes the cell's stamp without new listeners.
                    foreach (var (clickableView, i) in _stampClickableViews.Select((x, i) => (x, i)))
                    {
                        var gestureListener = new StampViewGestureListener(_activity, _paletteView, () => _stamps[i]);
                        var gestureDetector = new GestureDetector(clickableView.Context, gestureListener);

                        // The event counts as handled when the detector consumes it. Because
                        // `OnDown` returns true, the rest of the gesture keeps arriving.
                        clickableView.Touch +=
                            (_, e) => { e.Handled = gestureDetector.OnTouchEvent(e.Event); };
                        clickableView.GenericMotion +=
                            (_, e) => { e.Handled = gestureDetector.OnGenericMotionEvent(e.Event); };
                    }
                }

                /// <summary>
                /// Shows one cell per stamp and hides the rest, so `stamps.Count` must not exceed
                /// the number of cells. For example, with 8 per page and 5 stamps, cells 5 to 7
                /// become invisible but still take their space.
                /// </summary>
                public void Bind(IReadOnlyList<GarvivikStamp> stamps, int stampsPerPage)
                {
                    // Cancels the image loads from the previous bind, so a slow earlier load
                    // cannot paint a reused cell.
                    _stampImageLoadDisposable.Clear();
                    _stamps = stamps;

                    foreach (var (stamp, i) in stamps.Select((x, i) => (x, i)))
                    {
                        var stampImageView = _stampImageViews[i];
                        var clickableView = _stampClickableViews[i];

                        var cts = new CancellationTokenSource();
                        clickableView.Visibility = ViewStates.Visible;
                        _stampImageLoadDisposable.Add(Disposable.Create(cts.Cancel));

                        async Task LoadImageAsync(CancellationToken token)
                        {
                            if (token.IsCancellationRequested)
                                return;

                            var image = await StampHelper.LoadImageAsync(stamp, StampUsage.StampPanel);

                            // The token is checked again on the main thread, because `Bind` or
                            // `Cleanup` may have cancelled it while the image loaded.
                            await UIDispatcher.OnMainThread();
                            if (token.IsCancellationRequested)
                                return;

                            stampImageView.SetImageBitmap(image);
                        }

                        LoadImageAsync(cts.Token).Forget();
                    }

                    for (var i = stamps.Count; i < stampsPerPage; i++)
                    {
                        var clickableView = _stampClickableViews[i];
                        clickableView.Visibility = ViewStates.Invisible;
                    }
                }

                /// <summary>
                /// Disposing, unlike clearing, also cancels any load added after cleanup
                /// immediately.
                /// </summary>
                public override void Cleanup()
                {
                    base.Cleanup();
                    _stampImageLoadDisposable.Dispose();
                }
            }

            private readonly MainTabActivity _activity;
            private readonly LockableRecyclerView _paletteView;
            private readonly StampPlacementViewModel _viewModel;
            private readonly int _stampsPerPage;

            private IReadOnlyList<GarvivikStamp> _stamps;

            /// <summary>
            /// Page count is ceil(stamps / per page), but at least 1 so a loading or empty set
            /// still shows one blank page. For example, 20 stamps at 8 per page gives 3 pages.
            /// </summary>
            public override int ItemCount =>
                Math.Max(1, (int)Math.Ceiling((_stamps?.Count ?? 0) / (double)_stampsPerPage));

            public StampAdapter(
                [NotNull] MainTabActivity activity,
                ILifecycleOwner owner,
                LockableRecyclerView paletteView,
                StampPlacementViewModel viewModel) : base(owner)
            {
                _activity = activity;
                _paletteView = paletteView;
                _viewModel = viewModel;

                // Stamps per page are the grid's column count times its row count, both read from
                // resources.
                _stampsPerPage = activity.Resources.GetInteger(Resource.Integer.stampPageColumnCount) *
                                 activity.Resources.GetInteger(Resource.Integer.stampPageRowCount);
            }

            /// <summary>
            /// Empties the reel first so pages show blank cells while loading. Cancellation is
            /// checked around each step so a superseded set's stamps never replace the newer set.
            /// </summary>
            public async Task UpdateStampsAsync(
                SelectableStampSetId selectableStampSetId,
                CancellationToken cancellationToken)
            {
                if (cancellationToken.IsCancellationRequested)
                    return;

                _stamps = null;
                NotifyDataSetChanged();

                if (cancellationToken.IsCancellationRequested)
                    return;

                var stamps = await _viewModel.GetStampsAsync(selectableStampSetId);
                if (cancellationToken.IsCancellationRequested)
                    return;

                // `_stamps` is replaced and the adapter notified only on the main thread.
                await UIDispatcher.OnMainThread();
                _stamps = stamps;
                NotifyDataSetChanged();
            }

            public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
                new StampPageViewHolder(_activity, this, _paletteView, parent);

            public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            {
                // Slices one page of stamps. For example, position 2 at 8 per page takes stamps 16
                // to 23. A null `_stamps` gives an empty array, so every cell is hidden.
                GarvivikStamp[] stamps = _stamps
                                         ?.Skip(position * _stampsPerPage)
                                         .Take(_stampsPerPage)
                                         .ToArray()
                                         ?? Array.Empty<GarvivikStamp>();

                ((StampPageViewHolder)holder).Bind(stamps, _stampsPerPage);
            }
        }

        private class StampSetAdapter : RecyclerPagerAdapter
        {
            /// <summary>
            /// One per pager page. It hosts that set's stamp reel with page snapping and a dot
            /// indicator, and remembers which set it is bound to.
            /// </summary>
            private class StampSetViewHolder : ViewHolder
            {
                public SelectableStampSetId? StampSetId { get; private set; }

                private readonly StampPlacementViewModel _viewModel;
                private readonly LockableRecyclerView _recyclerView;
                private readonly ScrollingPagerIndicator _pagination;
                private readonly StampAdapter _adapter;

                /// <summary>
                /// Assigning a new disposable disposes the previous one, so rebinding cancels the
                /// earlier set's stamp load.
                /// </summary>
                private readonly SerialDisposable _updateStampsDisposable = new SerialDisposable();

                public StampSetViewHolder(
                    [NotNull] MainTabActivity activity,
                    ILifecycleOwner owner,
                    [NotNull] ViewGroup parent,
                    [NotNull] StampPlacementViewModel viewModel)
                    : base(owner, parent, Resource.Layout.stampSetPage)
                {
                    _viewModel = viewModel;

                    var layoutManager = new LinearLayoutManager(parent.Context, LinearLayoutManager.Horizontal, false);

                    _recyclerView = ItemView.FindById<LockableRecyclerView>(Resource.Id.stampSetPage_stampReel);
                    _recyclerView.SetLayoutManager(layoutManager);
                    _recyclerView.SetAdapter(_adapter = new StampAdapter(activity, owner, _recyclerView, viewModel));

                    // Records the last visible page for this set so it can be restored on the next
                    // bind; scrolls before any bind are ignored.
                    _recyclerView.ScrollChange += (_, e) =>
                    {
                        if (!StampSetId.HasValue)
                            return;

                        var index = layoutManager.FindLastVisibleItemPosition();
                        viewModel.UpdateSelectedPageInStampSet(StampSetId.Value, index);
                    };

                    var mainColor = ThemeHelper.GetGarvivikTheme(activity).MainColor.ToAndroidColor();

                    _pagination = ItemView.FindById<ScrollingPagerIndicator>(Resource.Id.stampSetPage_stampReelIndex);
                    _pagination.DotColor = mainColor;
                    _pagination.SelectedDotColor = mainColor;
                    _pagination.AttachToRecyclerView(_recyclerView);

                    // Snaps the reel to whole pages after a swipe.
                    var pagerSnapHelper = new PagerSnapHelper();
                    pagerSnapHelper.AttachToRecyclerView(_recyclerView);
                }

                public void Bind(SelectableStampSetId selectableStampSetId)
                {
                    StampSetId = selectableStampSetId;

                    var cts = new CancellationTokenSource();
                    _updateStampsDisposable.Disposable = Disposable.Create(cts.Cancel);

                    async Task Update()
                    {
                        await _adapter.UpdateStampsAsync(selectableStampSetId, cts.Token);
                        await UIDispatcher.OnMainThread();

                        var selectedPage = _viewModel.GetSelectedPageInStampSet(selectableStampSetId);
                        // Restores the saved page, falling back to 0 when it no longer exists. For
                        // example, saved page 3 in a set that now has 2 pages gives 0.
                        _recyclerView.ScrollToPosition(selectedPage < _adapter.ItemCount ? selectedPage : 0);
                    }

                    Update().Forget();
                }

                public override void Cleanup()
                {
                    base.Cleanup();
                    _updateStampsDisposable.Dispose();
                }
            }

            private readonly MainTabActivity _activity;
            private readonly StampPlacementViewModel _viewModel;

            /// <summary>
            /// One page per stamp set, plus history in front and the shop at the end; with no sets
            /// loaded the count is 2.
            /// </summary>
            public override int ItemCount => (_viewModel.StampSets?.Count ?? 0) + 2;

            public StampSetAdapter(
                [NotNull] MainTabActivity activity,
                ILifecycleOwner owner,
                [NotNull] StampPlacementViewModel viewModel) : base(owner)
            {
                _activity = activity;
                _viewModel = viewModel;
            }

            /// <summary>
            /// `PositionNone` makes the pager drop the holder. That happens for holders without a
            /// set id, and for holders whose set is no longer in `StampSets`.
            /// </summary>
            protected override int GetItemPosition(ViewHolder holder) =>
                holder is StampSetViewHolder stampSetViewHolder && stampSetViewHolder.StampSetId.HasValue
                    ? GetItemPosition(stampSetViewHolder.StampSetId.Value) is var index && index != -1
                        ? index
                        : PositionNone
                    : PositionNone;

            /// <summary>
            /// History maps to page 0 and a set to its list index plus 1. For example, index 2
            /// gives page 3. An unknown set or null `StampSets` gives -1.
            /// </summary>
            public int GetItemPosition(SelectableStampSetId selectableStampSetId)
            {
                if (!selectableStampSetId.IsHistory)
                {
                    return _viewModel
                               .StampSets
                               ?.IndexOf(
                                   selectableStampSetId.Id.Value,
                                   (x, y) => x.Id == y) is int index && index != -1 ? index + 1 : -1;
                }

                return 0;
            }

            /// <summary>
            /// Left empty so changing the primary page triggers no extra work.
            /// </summary>
            protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
            {
            }

            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) =>
                new StampSetViewHolder(_activity, this, parent, _viewModel);

            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                var result = GetStampSetId(position);

                if (result.HasValue)
                    ((StampSetViewHolder)holder).Bind(result.Value);
            }

            /// <summary>
            /// Inverse of `GetItemPosition`: 0 is history, the last position is null for the shop,
            /// and any other x is set x-1. While `StampSets` is null, every position, including 0,
            /// gives null.
            /// </summary>
            public SelectableStampSetId? GetStampSetId(int position)
            {
                if (_viewModel.StampSets == null)
                    return null;

                return position switch
                {
                    0 => SelectableStampSetId.History,
                    var x when x >= ItemCount - 1 => null,
                    var x => new SelectableStampSetId(_viewModel.StampSets[x - 1].Id)
                };
            }

            /// <summary>
            /// History and the last page use fixed drawables. Set tabs load their image
            /// asynchronously and return null while `StampSets` is null.
            /// </summary>
            public async Task<Drawable> GetIconDrawable(int position)
            {
                switch (position)
                {
                    case 0:
                        return _activity.GetDrawable(Resource.Drawable.icn_creation_stamp_history);
                    case var x when x >= ItemCount - 1:
                        return _activity.GetDrawable(Resource.Drawable.icn_creation_stamp_store);
                }

                if (_viewModel.StampSets == null)
                    return null;

                var bitmap = await StampHelper.LoadTabImageAsync(_viewModel.StampSets[position - 1]);
                await UIDispatcher.OnMainThread();

                return new BitmapDrawable(_activity.Resources, bitmap);
            }
        }

        protected override bool RequireApplicationStarted => true;

        protected override int LayoutResource => Resource.Layout.fragmentStampPlacement;

        private StampSetAdapter _stampSetAdapter;

        /// <summary>
        /// Exposed as `OnResult` to the hosting activity; emits only from the schedule and task
        /// buttons.
        /// </summary>
        private readonly System.Reactive.Subjects.Subject<Result> _onResult =
            new System.Reactive.Subjects.Subject<Result>();

        public StampPlacementFragment()
        {
            // Runs on every view creation and does nothing if the fragment is no longer attached.
            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(x =>
                {
                    if (!this.IsAttached())
                        return;

                    var stampSetTabLayout = x.View.FindById<Google.Android.Material.Tabs.TabLayout>(
                        Resource.Id.stampPlacement_tabLayout);
                    var stampSetViewPager =
                        x.View.FindById<LockableViewPager>(Resource.Id.stampPlacement_viewPager);

                    _stampSetAdapter = new StampSetAdapter((MainTabActivity)RequireActivity(), ViewLifecycleOwner,
                        ViewModel);

                    // Swiping is disabled and touch blocked, so pages change only through the
                    // tabs.
                    stampSetViewPager.LockType = LockableViewPager.ViewPagerLockType.PreventTouch;
                    stampSetViewPager.PagingEnabled = false;
                    stampSetViewPager.Adapter = _stampSetAdapter;

                    stampSetTabLayout.SetupWithViewPager(stampSetViewPager);

                    var scheduleButton = x.View.FindById<ImageView>(Resource.Id.stampPlacement_schedule);
                    var taskButton = x.View.FindById<ImageView>(Resource.Id.stampPlacement_task);
                    var stampButton = x.View.FindById<ImageView>(Resource.Id.stampPlacement_stamp);

                    // Uses the theme's main color in the selected state and the default widget
                    // tint otherwise.
                    ColorStateList GetIconColor() =>
                        CurrentTheme.Current.Value.MainColor.ToColorStateList(
                            Android.Resource.Attribute.StateSelected,
                            Context.GetColorOrTransparent(Resource.Color.colorDefaultWidgetTint));

                    // Draws an oval highlight only in the selected state; unselected buttons get
                    // no background.
                    Drawable GetMenuButtonBackground()
                    {
                        var background = new StateListDrawable();
                        background.AddState(
                            new[] { Android.Resource.Attribute.StateSelected },
                            new ShapeDrawable(new OvalShape())
                            {
                                Paint =
                                {
                                    Color = ThemeHelper.GetHighlightBackgroundColor(
                                        CurrentTheme.Current.Value)
                                }
                            });
                        return background;
                    }

                    scheduleButton.Background = GetMenuButtonBackground();
                    scheduleButton.ImageTintList = GetIconColor();

                    // Marks schedule as selected, hides the persistent sheet (or continues at once
                    // if the activity is not an `IMainTabActivity`), and only then emits the
                    // result.
                    scheduleButton.ClickAsViewAction(this, async () =>
                    {
                        scheduleButton.Selected = true;
                        stampButton.Selected = false;

                        await ((Activity as IMainTabActivity)?.HidePersistentBottomSheetAsync() ??
                              Task.CompletedTask);

                        _onResult.OnNext(
                            new Result(ViewModel.GetCreationArgs(CalendarItemCreationViewModel.CreationType
                                .Schedule)));
                    });

                    taskButton.Background = GetMenuButtonBackground();
                    taskButton.ImageTintList = GetIconColor();

                    taskButton.ClickAsViewAction(this, async () =>
                    {
                        taskButton.Selected = true;
                        stampButton.Selected = false;

                        await ((Activity as IMainTabActivity)?.HidePersistentBottomSheetAsync() ??
                              Task.CompletedTask);

                        _onResult.OnNext(
                            new Result(ViewModel.GetCreationArgs(CalendarItemCreationViewModel.CreationType.Task)));
                    });

                    stampButton.Background = GetMenuButtonBackground();
                    stampButton.ImageTintList = GetIconColor();
                    // The stamp button starts selected, matching the stamp mode this fragment
                    // presents.
                    stampButton.Selected = true;
                })
                .AddTo(LifetimeCleanable);
        }

        protected override StampPlacementViewModel CreateViewModel(IViewStateLifecycle lifecycle) =>
            new StampPlacementViewModel(lifecycle);

        /// <summary>
        /// Started without awaiting; `SetupView` reads the view model's state afterwards.
        /// </summary>
        protected override void InitializeViewModel(StampPlacementViewModel viewModel, Args args) =>
            viewModel.InitializeAsync(args.CreationState).Forget();

        protected override void SetupView(StampPlacementViewModel viewModel, View view)
        {
            var stampSetTabLayout = view.FindById<Google.Android.Material.Tabs.TabLayout>(
                Resource.Id.stampPlacement_tabLayout);
            var stampSetViewPager = view.FindById<LockableViewPager>(Resource.Id.stampPlacement_viewPager);

            // The adapter is refreshed before the current item is set, since the page count and
            // mapping depend on `StampSets`.
            _stampSetAdapter.NotifyDataSetChanged();
            stampSetViewPager.SetCurrentItem(_stampSetAdapter.GetItemPosition(viewModel.SelectedStampSetId), false);

            Observable
                .FromEventPattern<ViewPager.PageSelectedEventArgs>(x => stampSetViewPager.PageSelected += x,
                    x => stampSetViewPager.PageSelected -= x)
                .SubscribeAsViewAction(this, async x =>
                {
                    // A null id means the shop page, or sets not yet loaded. Instead of selecting
                    // a set, it hides the sheet and opens the shop.
                    SelectableStampSetId? stampSetId = _stampSetAdapter.GetStampSetId(x.EventArgs.Position);

                    if (!stampSetId.HasValue)
                    {
                        await ((Activity as IMainTabActivity)?.HidePersistentBottomSheetAsync() ??
                              Task.CompletedTask);

                        this.StartActivityIfAttached<StampShopActivity>(new StampShopActivity.Args());

                        return;
                    }

                    ViewModel.UpdateSelectedStampSetId(stampSetId.Value);
                })
                .AddTo(SetupViewCleanable);

            // Each tab's icon is set whenever its drawable finishes loading, independently of the
            // others. The loop covers the page count at setup time.
            async Task SetupIcon(int position)
            {
                var tab = stampSetTabLayout.GetTabAt(position);
                tab.SetIcon(await _stampSetAdapter.GetIconDrawable(position));
            }

            for (var i = 0; i < _stampSetAdapter.ItemCount; i++)
            {
                SetupIcon(i).Forget();
            }

            // The tutorial is shown only until it has been marked shown. It is marked only after
            // the dialog's `ShowAsync` completes, and skipped when there is no first stamp.
            if (!ViewModel.GetIsTutorialShown())
            {
                async Task ShowTutorialDialog()
                {
                    var stampSetId = await ViewModel.GetFirstStampAsync();
                    if (stampSetId == null)
                        return;
                    
                    await UIDispatcher.OnMainThread();
                    await StampTutorialDialog.Create(stampSetId.Id).ShowAsync(this);
                    ViewModel.UpdateTutorialShown();
                }

                ShowTutorialDialog().Forget();
            }
        }

        AndroidFragment IMainTabBottomSheetFragment.Fragment => this;

        IObservable<IMainTabBottomSheetResult> IMainTabBottomSheetFragment.OnResult => _onResult;

        /// <summary>
        /// Returns null when no adjust target was passed, so no padding callback is installed.
        /// </summary>
        BottomSheetBehavior.BottomSheetCallback IMainTabBottomSheetFragment.GetCallback() =>
            TypedArguments.AdjustTargetId.HasValue
                ? new Callback(TypedArguments.AdjustTargetId.Value)
                : null;
    }
}
