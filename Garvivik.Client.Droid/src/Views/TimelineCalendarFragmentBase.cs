/*
 * Hosts a paged timeline calendar in a ViewPager and keeps a shared ruler column, the all-day band
 * area and the vertical scroll position in step with whichever page is current. The constructor
 * hooks view creation, which looks up the pager and host and wires layout reactions.
 * SetupViewCore, which needs Pager and PagerHost already set, then builds the Adapter, attaches it
 * and routes pager scroll and selection events into the view model and OnPageChanged. Each page
 * holder binds one page's data set and publishes its timeline scroll into ViewModel.ScrollPosition
 * tagged with its page index, while the ruler and the other pages follow positions tagged
 * differently. OnEnteredImpl re-syncs the pager to CurrentPageInfo each time the fragment is
 * entered.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using static Garvivik.Client.Droid.BroadcastReceivers.OutsiderTransitToMainTab.TransitionOptions;
using Garvivik.Client.Droid.Reactive;
using Garvivik.Client.Droid.Views.Components;
using Garvivik.Client.Droid.Views.Controls;
using Garvivik.Client.Droid.Views.Helpers;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Droid.Views.Infrastructures;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Shared;
using Garvivik.Shared.Disposables;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;

namespace Garvivik.Client.Droid.Views
{
    /// <summary>
    /// Generic over the fragment arguments and the view model, whose serializable state type is
    /// passed through to TimelineCalendarViewModelBase.
    /// </summary>
    public abstract class TimelineCalendarFragmentBase<TFragmentArgs, TViewModel, TViewModelSerializable> : CalendarPerspectiveFragmentBase<TFragmentArgs, TViewModel>
        where TFragmentArgs : FragmentArgs
        where TViewModel : TimelineCalendarViewModelBase<TViewModelSerializable>
    {
        /// <summary>
        /// Reported as false to the base class, which reads it when deciding whether to reload on
        /// resume.
        /// </summary>
        protected override bool RequireReloadOnResumed
        {
            get
            {
                return false;
            }
        }

        protected override int LayoutResource
        {
            get
            {
                return Resource.Layout.fragment_timeline_calendar;
            }
        }

        /// <summary>
        /// Null until OnViewCreated assigns it, so SetupViewCore and OnEnteredImpl must only run
        /// after the view has been created.
        /// </summary>
        private ViewPager Pager
        {
            get;
            set;
        }

        private LayoutNotificationFrameLayout PagerHost
        {
            get;
            set;
        }

        /// <summary>
        /// Resolved from View on every access rather than cached, so it follows the current view
        /// instance.
        /// </summary>
        private ReportingScrollView RulerScrollView
        {
            get
            {
                return View.FindById<ReportingScrollView>(Resource.Id.RulerScrollView);
            }
        }

        /// <summary>
        /// Holds the wait for the latest page's Composed signal; assigning a new subscription
        /// disposes the previous one, so a page left quickly cannot reveal the pager later.
        /// </summary>
        private readonly SerialDisposable _pageListener = new SerialDisposable();

        /// <summary>
        /// Created in SetupViewCore and read by OnEnteredImpl and the page-selection handler, so
        /// setup has to happen before either runs.
        /// </summary>
        private Adapter _adapter;

        /// <summary>
        /// The page listener lives as long as the fragment, while OnViewCreated runs again for each
        /// new view and registers its subscriptions on ViewCleanable.
        /// </summary>
        protected TimelineCalendarFragmentBase()
        {
            _pageListener.AddTo(LifetimeCleanable);

            OnViewCreatedAsObservable
                .SubscribeWeakWithLogging(_ => OnViewCreated())
                .AddTo(LifetimeCleanable);
        }

        private void OnViewCreated()
        {
            Pager = View.FindById<ViewPager>(Resource.Id.Pager);

            PagerHost = View.FindById<LayoutNotificationFrameLayout>(Resource.Id.PagerHost);

            var cornerLayout = View.FindById<LinearLayout>(Resource.Id.CornerLayout);

            // Labels each corner child by its zero-based position through the TextView tagged
            // "text" inside it, e.g. the third child shows "2".
            foreach (var (child, index) in cornerLayout.EnumerateChildren().Select((x, i) => (x, i)))
            {
                ((TextView)child.FindViewWithTag("text")).Text = index.ToString();
            }

            // Height is changed on the existing params and then reassigned, because reassigning
            // LayoutParameters is what makes Android lay the view out again.
            ViewModel.BandAreaHeight
                .SubscribeWeakWithLogging(x =>
                {
                    var view = View.FindById<View>(Resource.Id.BandArea);

                    var layoutParams = view.LayoutParameters;

                    layoutParams.Height = x;

                    view.LayoutParameters = layoutParams;
                })
                .AddTo(ViewCleanable);

            // With ShowRokuyo on, the ruler text view gets twice the base row height (a 20px row
            // becomes 40px); fresh RelativeLayout params replace any rules declared in XML.
            GarvivikApplication
                .Current.UserContext.UserPreference.ShowRokuyo
                .SubscribeWeakWithLogging(x =>
                {
                    var layoutParams = new RelativeLayout.LayoutParams(
                        Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.calendar_ruler_width),
                        Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.calendar_ruler_textview_height) * (x ? 2 : 1));

                    View.FindById<View>(Resource.Id.RulerTextView).LayoutParameters = layoutParams;
                })
                .AddTo(ViewCleanable);

            // Jumps to the page holding the user's current date, with animation.
            View.FindById<BackToToday>(Resource.Id.BackToToday).ClickAdObservable
                .SubscribeWeakWithLogging(_ => MoveTo(GarvivikApplication.Current.Clock.Now().UserDate, true))
                .AddTo(ViewCleanable);
        }

        /// <summary>
        /// Returns early for a null page or one not yet bound; TryGetAt yields null when no child
        /// carries the page's tag.
        /// </summary>
        private void OnPageChanged(TimelineCalendarPage pageTo)
        {
            if (pageTo?.PageInfo == null)
            {
                return;
            }

            var pageIndex = pageTo.PageInfo.PageIndex;
            var today = GarvivikApplication.Current.Clock.Now().UserDate;

            // Sets the index on the view model before the visibility wait and the back-to-today
            // check run.
            ViewModel.UpdatePageIndex(pageIndex);

            // ページのセットアップが済むまで非表示とする
            _pageListener.Disposable = pageTo.Composed
                .Where(x => x)
                .FirstAsync()
                .SubscribeWeakWithLogging(_ => {
                    // Only the first true value from Composed is taken; later values are ignored.
                    RulerScrollView.Visibility = ViewStates.Visible;
                    Pager.Visibility = ViewStates.Visible;
                });

            // The button is hidden when the page's term includes today and shown otherwise; e.g. a
            // week page covering today hides it.
            var backToToday = View.FindById<BackToToday>(Resource.Id.BackToToday);

            if (pageTo.Term.Contains(today))
            {
                backToToday.Hide(true);
            }
            else
            {
                backToToday.Show(true, true);
            }
        }

        /// <summary>
        /// Adds tab-bar clearance only when GetTabTopMarginOrNull yields a value. The corner layout
        /// gets it on top of its header bottom margin, while the pager and ruler container get it
        /// as their only bottom padding.
        /// </summary>
        protected override void OnEnteredImpl()
        {
            base.OnEnteredImpl();

            if (!this.IsAttached("Fragment がアタッチされていません"))
            {
                return;
            }

            var tabTopMargin = GetTabTopMarginOrNull();

            if (tabTopMargin.HasValue)
            {
                View.FindById<View>(Resource.Id.CornerLayout)
                    .SetPadding(
                        0,
                        Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.calendar_ruler_header_margin_top),
                        0,
                        Resources.GetDimensionPixelSizeOrDefault(Resource.Dimension.calendar_ruler_header_margin_bottom) + tabTopMargin.Value);

                Pager.SetPadding(0, 0, 0, tabTopMargin.Value);
                View.FindById<View>(Resource.Id.RulerHolderContainer).SetPadding(0, 0, 0, tabTopMargin.Value);
            }

            // With the pager already on the view model's page, the current page is looked up and
            // handled here.
            if (Pager.CurrentItem == ViewModel.CurrentPageInfo.Value.PageIndex)
            {
                // Pager.CurrentItem が変わらない場合は PageScrolled, PageSelected が発火しないので、ここで取得する
                var page = _adapter.TryGetAt(Pager.CurrentItem);

                OnPageChanged(page);

                // ビューモデルの再初期化時にも発火させる
                ViewModel.BandAreaHeight.Value = ComputeBandAreaHeight(RequireContext(), ViewModel, Pager.CurrentItem, 0);
            }
            else
            {
                // Moving to a different item without animation raises PageSelected, which the
                // SetupViewCore subscription routes to OnPageChanged.
                Pager.SetCurrentItem(ViewModel.CurrentPageInfo.Value.PageIndex, false);
            }
        }

        /// <summary>
        /// Its subscriptions go to SetupViewCleanable. It reads Pager and PagerHost, so
        /// OnViewCreated must already have set them.
        /// </summary>
        protected void SetupViewCore(TimelineCalendarViewModelBase<TViewModelSerializable> viewModel, View view)
        {
            if (!this.IsAttached("Fragment がアタッチされていません"))
            {
                return;
            }

            // A user scroll of the ruler is published with a null page index. The filter below
            // drops null indices so the ruler never re-applies its own scroll, while every page
            // holder accepts it because null differs from any page index.
            view.FindById<ReportingScrollView>(Resource.Id.RulerScrollView).OnScrolled
                .SubscribeWeakWithLogging(e =>
                {
                    ViewModel.ScrollPosition.Value = (null, RulerScrollView.GetNormalizedScrollPosition(e.ScrollY));
                })
                .AddTo(SetupViewCleanable);

            // Follows positions published by pages, which always carry their page index.
            viewModel.ScrollPosition
                .Where(x => x.pageIndex != null)
                .Select(x => x.position)
                .SubscribeWeakWithLogging(y =>
                {
                    var rulerScrollView = RulerScrollView;

                    var y2 = y.Denormalize(rulerScrollView);

                    // Targets within one pixel of the current offset are skipped, e.g. ScrollY 100
                    // with target 101.
                    if (Math.Abs(y2 - rulerScrollView.ScrollY) < 2)
                    {
                        // 無限ループ防止
                        return;
                    }

                    rulerScrollView.ScrollTo(0, y2);
                })
                .AddTo(SetupViewCleanable);

            // A new Adapter is built on each setup; its two request streams are subscribed below
            // before it is handed to the pager.
            _adapter = new Adapter(SetupViewLifecycleOwner, Pager, ViewModel);

            _adapter.ShowDetailsRequested
                .SubscribeAsViewAction(this, x =>
                {
                    // GetShowItemDetailIntent can yield null, in which case no activity is
                    // started.
                    var intent = CalendarItemTransition.GetShowItemDetailIntent(x, Context);

                    if (intent != null)
                    {
                        StartActivityForResult(intent, 0);
                    }
                })
                .AddTo(SetupViewCleanable);

            _adapter.ItemCreationRequested
                .SubscribeAsViewAction(this, async x =>
                {
                    await x.ShowAsyncIfAttached(this, Context);
                })
                .AddTo(SetupViewCleanable);

            Pager.Adapter = _adapter;

            // During a swipe, Position is the left-hand page and PositionOffset runs from 0 to 1
            // toward the next page, so the band height is interpolated between the two.
            Observable.FromEventPattern<ViewPager.PageScrolledEventArgs>(x => Pager.PageScrolled += x, x => Pager.PageScrolled -= x)
                .SubscribeWeakWithLogging(x =>
                {
                    if (!this.IsAttached("Fragment がアタッチされていません"))
                    {
                        return;
                    }

                    ViewModel.BandAreaHeight.Value = ComputeBandAreaHeight(RequireContext(), ViewModel, x.EventArgs.Position, x.EventArgs.PositionOffset);
                })
                .AddTo(SetupViewCleanable);

            // Waits for PagerHost's first CurrentRect, then handles the view model's current index
            // first, followed by every later selected position. Switch keeps this single inner
            // stream alive.
            PagerHost.CurrentRect.FirstAsync()
                .Select(_ => Observable.FromEventPattern<ViewPager.PageSelectedEventArgs>(handler => Pager.PageSelected += handler, handler => Pager.PageSelected -= handler)
                    .Select(x => x.EventArgs.Position)
                    .Prepend(viewModel.CurrentPageInfo.Value.PageIndex))
                .Switch()
                .SubscribeWeakWithLogging(x =>
                {
                    var page = _adapter.TryGetAt(x);

                    OnPageChanged(page);
                })
                .AddTo(SetupViewCleanable);
        }

        /// <summary>
        /// Completes with false without showing anything.
        /// </summary>
        public override Task<bool> ShowStampPlacement(Client.Droid.ViewModels.StampPlacementViewModel.CreationState creationState)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Only the view model's page index changes when the options carry a UserDate; the pager is
        /// not moved here.
        /// </summary>
        public override void OnOutsiderTransition(CalendarTransitionOptions options)
        {
            if (options.CurrentDate is UserDate date)
            {
                ViewModel.UpdatePageIndex(ViewModel.CurrentPageInfo.Value.WithDate(date).PageIndex);
            }
        }

        public override void OnBottomSheetResult(IMainTabBottomSheetResult result)
        {
        }

        /// <summary>
        /// The public entry always animates.
        /// </summary>
        public override void MoveTo(UserDate dateInterested)
        {
            MoveTo(dateInterested, true);
        }

        /// <summary>
        /// Interpolates between the all-day row counts of pages position and position+1. E.g. 2
        /// rows and 4 rows at offset 0.25 give 2 + (4 − 2) × 0.25 = 2.5 rows; with a 30px band that
        /// is 75px, plus the top and bottom margins.
        /// </summary>
        private static int ComputeBandAreaHeight(Context context, TViewModel viewModel, int position, float positionOffset)
        {
            var alldayRowCountX0 = TimelineCalendarPage.GetAlldayRowCount(viewModel.GetPageDataSet(position).MaxAlldayBandStep);
            var alldayRowCountX1 = TimelineCalendarPage.GetAlldayRowCount(viewModel.GetPageDataSet(position + 1).MaxAlldayBandStep);

            // Band sizes not matched by the switch fall back to the base all-day font-size
            // dimension.
            var alldayBandHeight =
                context.Resources.GetDimensionPixelSize(GarvivikApplication.Current.UserContext.UserClientPreference.CalendarBandSize.Value switch
                {
                    CalendarBandSize.Large => Resource.Dimension.alldayband_font_size__100,
                    CalendarBandSize.Medium => Resource.Dimension.alldayband_font_size__50,
                    CalendarBandSize.ExtraLarge => Resource.Dimension.alldayband_font_size__200,
                    _ => Resource.Dimension.alldayband_font_size,
                });

            // The fractional row count is multiplied first and only truncated to int afterwards.
            var rowCount = (alldayRowCountX0 + ((alldayRowCountX1 - alldayRowCountX0) * positionOffset));

            return ((int)(rowCount * alldayBandHeight))
                + context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_allday_band_margin_top)
                + context.Resources.GetDimensionPixelSize(Resource.Dimension.calendar_allday_band_margin_bottom);
        }

        /// <summary>
        /// The pager is moved first, then the view model receives the same index.
        /// </summary>
        private void MoveTo(UserDate date, bool animated)
        {
            var pageIndex = ViewModel.CurrentPageInfo.Value.WithDate(date).PageIndex;

            Pager.SetCurrentItem(pageIndex, animated);

            ViewModel.UpdatePageIndex(pageIndex);
        }

        /// <summary>
        /// Creates one PageViewHolder per page, forwards their detail and creation requests through
        /// its own subjects, and finds live pages by tag.
        /// </summary>
        private class Adapter : RecyclerPagerAdapter
        {
            private readonly ViewPager _viewPager;
            private readonly TViewModel _viewModel;

            public IObservable<ICalendarItem> ShowDetailsRequested
            {
                get
                {
                    return _showDetailsRequested;
                }
            }

            public IObservable<ICalendarItemCreationParameter> ItemCreationRequested
            {
                get
                {
                    return _itemCreationRequested;
                }
            }

            public override int ItemCount
            {
                get
                {
                    return _viewModel.PageCount;
                }
            }

            private readonly Subject<ICalendarItem> _showDetailsRequested = new Subject<ICalendarItem>();
            private readonly Subject<ICalendarItemCreationParameter> _itemCreationRequested = new Subject<ICalendarItemCreationParameter>();

            public Adapter(ILifecycleOwner owner, ViewPager viewPager, TViewModel viewModel)
                : base(owner)
            {
                _viewPager = viewPager;
                _viewModel = viewModel;
            }

            /// <summary>
            /// Maps a holder to its bound page index. Unbound holders and index -1 report
            /// POSITION_NONE, which ViewPager treats as a removed item when the data set changes.
            /// </summary>
            protected override int GetItemPosition(ViewHolder holder)
            {
                if (holder is PageViewHolder viewHolder && viewHolder.PageInfo != null)
                {
                    var pageIndex = viewHolder.PageInfo.PageIndex;

                    if (pageIndex == -1)
                    {
                        return POSITION_NONE;
                    }
                    else
                    {
                        return pageIndex;
                    }
                }

                return POSITION_NONE;
            }

            protected override void SetPrimaryItemCore(ViewGroup container, int position, Java.Lang.Object oldItem, Java.Lang.Object newItem)
            {
                // NOP
            }

            /// <summary>
            /// Forwarding subscriptions are tied to the adapter's lifetime rather than the
            /// holder's, so they survive rebinding.
            /// </summary>
            public override ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            {
                var viewHolder = new PageViewHolder(this, parent, _viewModel);

                viewHolder.ShowDetailsRequested
                    .SubscribeWeakWithLogging(x => _showDetailsRequested.OnNext(x))
                    .AddTo(LifetimeCleanable);

                viewHolder.ItemCreationRequested
                    .SubscribeWeakWithLogging(x => _itemCreationRequested.OnNext(x))
                    .AddTo(LifetimeCleanable);

                return viewHolder;
            }

            /// <summary>
            /// Page info is derived from the current page info with only the index replaced by the
            /// position.
            /// </summary>
            public override void OnBindViewHolder(ViewHolder holder, int position)
            {
                ((PageViewHolder)holder).Bind(_viewModel.CurrentPageInfo.Value.WithPageIndex(position));
            }

            public override void OnUnbindViewHolder(ViewHolder holder)
            {
                ((PageViewHolder)holder).Unbind();
            }

            /// <summary>
            /// Searches only the pager's current child views for a matching Tag. It returns null
            /// when that page has not been created or bound yet.
            /// </summary>
            public TimelineCalendarPage TryGetAt(int position)
            {
                var tag = PageViewHolder.GetTag(position);

                return _viewPager.EnumerateChildren().OfType<TimelineCalendarPage>().FirstOrDefault(x => x.Tag?.Equals(tag) ?? false);
            }

            private class PageViewHolder : ViewHolder
            {
                /// <summary>
                /// Builds the tag from the declaring type name of TFragmentArgs and the position,
                /// e.g. "Name:3". A Java String is used so that Tag.Equals compares the text.
                /// </summary>
                public static Java.Lang.String GetTag(int position)
                {
                    return new Java.Lang.String(typeof(TFragmentArgs).DeclaringType.Name + ":" + position.ToString());
                }

                public TimelineCalendarPageInfo PageInfo
                {
                    get;
                    private set;
                }

                public TViewModel ViewModel
                {
                    get;
                }

                public TimelineCalendarPage ItemView
                {
                    get
                    {
                        return (TimelineCalendarPage)base.ItemView;
                    }
                }

                public IObservable<ICalendarItem> ShowDetailsRequested
                {
                    get
                    {
                        return _showDetailsRequested;
                    }
                }

                public IObservable<ICalendarItemCreationParameter> ItemCreationRequested
                {
                    get
                    {
                        return _itemCreationRequested;
                    }
                }

                /// <summary>
                /// Holds the current binding's composite; assigning a new one disposes the previous
                /// binding's subscriptions.
                /// </summary>
                private readonly SerialDisposable _disposable;

                private readonly Subject<ICalendarItem> _showDetailsRequested = new Subject<ICalendarItem>();
                private readonly Subject<ICalendarItemCreationParameter> _itemCreationRequested = new Subject<ICalendarItemCreationParameter>();

                public PageViewHolder(ILifecycleOwner owner, ViewGroup parent, TViewModel viewModel)
                    : base(owner, new TimelineCalendarPage(parent.Context))
                {
                    _disposable = new SerialDisposable().AddTo(LifetimeCleanable);

                    ViewModel = viewModel;
                }

                public override void Cleanup()
                {
                    base.Cleanup();

                    _disposable?.Dispose();
                }

                /// <summary>
                /// Each bind builds a fresh composite, and assigning it disposes the previous
                /// binding, so a recycled holder stops reacting to its old page.
                /// </summary>
                public void Bind(TimelineCalendarPageInfo pageInfo)
                {
                    var composite = new CompositeDisposable().AddTo(LifetimeCleanable);

                    _disposable.Disposable = composite;

                    // The token source is cancelled when the composite is disposed, so the posted
                    // initial fill below skips itself if the holder was rebound or unbound first.
                    var cts = new CancellationTokenSource();

                    var cancellationToken = cts.Token;

                    Disposable.Create(cts, x => x.Cancel()).AddTo(composite);

                    // Tagging the page lets TryGetAt find it by position.
                    ItemView.Tag = GetTag(pageInfo.PageIndex);

                    var dataSet = ViewModel.GetPageDataSet(pageInfo.PageIndex);

                    PageInfo = pageInfo;

                    ItemView.Initialize(pageInfo);

                    dataSet.DayUpdated
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.UpdateTimeline(x.Day.Date, dataSet.EnumerateTimelineItems(x.Day.Date, ItemView.LineCountLimitInTimeline));
                        }).AddTo(composite);

                    // Each all-day update redraws the bands and the per-date event count
                    // indicators across the page's term.
                    dataSet.AlldayBands
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.UpdateAllday(x, dataSet.MaxAlldayBandStep);

                            foreach (var date in PageInfo.GetTerm())
                            {
                                ItemView.UpdateAlldayEventCountIndicator(date, dataSet.GetAlldayEventCount(date));
                            }

                            // Only the current page writes the band height, so off-screen
                            // neighbours cannot override it.
                            if (ViewModel.CurrentPageInfo.Value.PageIndex == pageInfo.PageIndex)
                            {
                                // ビュー再生成時にも発火させる
                                ViewModel.BandAreaHeight.Value = ComputeBandAreaHeight(ItemView.Context, ViewModel, pageInfo.PageIndex, 0.0f);
                            }
                        })
                        .AddTo(composite);

                    ItemView.ShowDetailsRequested
                        .SubscribeWeakWithLogging(x => _showDetailsRequested.OnNext(x))
                        .AddTo(composite);

                    ItemView.ItemCreationRequested
                        .SubscribeWeakWithLogging(x =>
                        {
                            var creationParameter = ViewModel.GetCalendarItemCreation(x.Date, x.Time).ToCreationParameter();

                            _itemCreationRequested.OnNext(creationParameter);
                        })
                        .AddTo(composite);

                    // Follows positions not published by this page. Invalid means there is no
                    // position to restore, so the page scrolls to the current time instead.
                    ViewModel.ScrollPosition
                        .Where(x => ItemView.PageInfo == null || x.pageIndex != ItemView.PageInfo.PageIndex)
                        .Select(x => x.position)
                        .SubscribeWeakWithLogging(y =>
                        {
                            if (y == NormalizedScrollPosition.Invalid)
                            {
                                ItemView.SetScrollPosition(GarvivikApplication.Current.Clock.Now().UserDateTime);

                                return;
                            }

                            ItemView.SetScrollPosition(y);
                        })
                        .AddTo(composite);

                    // Only the current page publishes its scroll, tagged with its own index so the
                    // filter above keeps it from echoing back.
                    ItemView.TimelineScrollPosition
                        .Where(_ => ViewModel.CurrentPageInfo.Value.PageIndex == PageInfo.PageIndex)
                        .SubscribeWeakWithLogging(y =>
                        {
                            if (ItemView.PageInfo == null)
                            {
                                return;
                            }

                            ViewModel.ScrollPosition.Value = (ItemView.PageInfo.PageIndex, y);
                        })
                        .AddTo(composite);

                    ViewModel.BandAreaHeight
                        .SubscribeWeakWithLogging(x =>
                        {
                            ItemView.SetBandAreaHeight(x);
                        })
                        .AddTo(composite);

                    // Only the current page updates its indication. Exceptions are logged inside
                    // the handler, so they do not reach and end the subscription.
                    ViewModel.Heartbeat
                        .SubscribeWeakWithLogging(x =>
                        {
                            try
                            {
                                if (ViewModel.CurrentPageInfo.Value.PageIndex == pageInfo.PageIndex)
                                {
                                    ItemView.UpdateIndication(x);
                                }
                            }
                            catch (Exception exception)
                            {
                                Logger.Error(exception);
                            }
                        })
                        .AddTo(composite);

                    // Defers the initial fill to a later UI message. It draws all-day bands, then
                    // the timeline and count indicators for each term date the data set contains.
                    ItemView.Post(() =>
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return;
                        }

                        ItemView.UpdateAllday(dataSet.AlldayBands.Value, dataSet.MaxAlldayBandStep);

                        foreach (var date in ItemView.Term)
                        {
                            if (!dataSet.Contains(date))
                            {
                                continue;
                            }

                            ItemView.UpdateTimeline(date, dataSet.EnumerateTimelineItems(date, ItemView.LineCountLimitInTimeline));
                            ItemView.UpdateAlldayEventCountIndicator(date, dataSet.GetAlldayEventCount(date));
                        }
                    });
                }

                /// <summary>
                /// Clearing the disposable cancels this binding's subscriptions and any pending
                /// posted fill before the page view is cleaned; PageInfo keeps its last value.
                /// </summary>
                public void Unbind()
                {
                    _disposable.Disposable = null;
                    ItemView.Clean();
                }
            }
        }
    }
}
