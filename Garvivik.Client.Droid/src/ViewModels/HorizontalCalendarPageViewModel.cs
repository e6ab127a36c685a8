/*
 * Models one month page of a horizontal calendar, where the page index is the number of months
 * after the month of Calendar.FirstDate. Drawer state comes from the host, filtered so the page
 * accepts only states with no selection, or states whose selection falls inside this page's term
 * while it is the current page. Date selection goes back through the host, while stamp selection
 * stays local to the page. The only data saved for the page is its page info, and preparation does
 * no work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Reactive;
using Garvivik.Shared;
using MessagePack;

namespace Garvivik.Client.Droid.ViewModels
{
    public class HorizontalCalendarPageViewModel : MessagePackViewModelBase<HorizontalCalendarPageInfo>, ICalendarAdornerViewModel, IMaxBandStepsSource, ICalendarAdornerMonthProvider
    {
        private readonly ReactiveProperty<SelectedStamp?> _selectedStamp = new ReactiveProperty<SelectedStamp?>();

        private readonly HorizontalCalendarPageInfo _pageInfo;
        private readonly IHorizontalCalendarPageHost _pageHost;

        public IReadOnlyReactiveProperty<int> MaxBandSteps { get; }
        public HorizontalCalendarAdornerCache AdornerCache { get; }
        public IReadOnlyReactiveProperty<DrawerState> DrawerState { get; }
        public IReadOnlyReactiveProperty<SelectedStamp?> SelectedStamp => _selectedStamp;
        public IReadOnlyReactiveProperty<UserMonth> StandardMonth { get; }
        ICalendarAdornerCache ICalendarAdornerViewModel.Cache => AdornerCache;

        public HorizontalCalendarPageViewModel(IViewStateLifecycle lifecycle, HorizontalCalendarPageInfo pageInfo, IHorizontalCalendarPageHost pageHost, int maxBandSteps)
            : base(lifecycle)
        {
            _pageInfo = pageInfo;
            var term = pageInfo.GetTerm();
            _pageHost = pageHost;

            // IsCurrentPage is checked for each incoming state, so a selection on another page is
            // filtered out and DrawerState keeps the last state it accepted.
            DrawerState = pageHost.DrawerState
                .Where(x => !x.SelectedDate.HasValue || IsCurrentPage && term.Contains(x.SelectedDate.Value))
                .ToReadOnlyReactiveProperty();

            MaxBandSteps = Observable.Return(maxBandSteps).ToReadOnlyReactiveProperty();

            AdornerCache = new HorizontalCalendarAdornerCache(pageInfo.GetWeeks(), this);

            StandardMonth = Observable.Return(pageInfo.GetMonth()).ToReadOnlyReactiveProperty();
        }

        public Task InitializeAsync()
        {
            return PrepareAsync(GetSerializableData());
        }

        protected override HorizontalCalendarPageInfo GetSerializableData()
            => _pageInfo;

        protected override Task PrepareCoreAsync(HorizontalCalendarPageInfo data)
        {
            return Task.CompletedTask;
        }

        public void UpdateSelectedDate(UserDate? date)
        {
            // The page does not store the date itself; the host's updated state returns through
            // the filtered DrawerState.
            _pageHost.UpdateDrawerState(_pageHost.DrawerState.Value.WithSelectedDate(date));
        }

        public void UpdateSelectedStamp(SelectedStamp? selectedStamp)
        {
            _selectedStamp.Value = selectedStamp;
        }

        private bool IsCurrentPage => _pageHost.CurrentPageInfo.Value.PageIndex == _pageInfo.PageIndex;
    }

    [MessagePackObject]
    [UsedImplicitly]
    public class HorizontalCalendarPageInfo
    {
        /// <summary>
        /// Inclusive count: if the last month is 11 months after the first, there are 12 pages.
        /// </summary>
        public static int MonthCount => Garvivik.Client.Logics.Domains.Calendar.Calendar.LastDate.ToMonth() - Garvivik.Client.Logics.Domains.Calendar.Calendar.FirstDate.ToMonth() + 1;

        [Key(0)]
        public int PageIndex { get; set; }

        /// <summary>
        /// Obsolete with error set to true makes any direct call to this constructor in source a
        /// compile error.
        /// </summary>
        [Obsolete("シリアライザー専用です。", true)]
        public HorizontalCalendarPageInfo()
        {
        }

        public HorizontalCalendarPageInfo(int pageIndex)
        {
            PageIndex = pageIndex;
        }

        /// <summary>
        /// Inverse of GetMonth: the first calendar month is page 0, and the month three later is
        /// page 3.
        /// </summary>
        public static HorizontalCalendarPageInfo FromMonth(UserMonth month)
            => new HorizontalCalendarPageInfo(month - Garvivik.Client.Logics.Domains.Calendar.Calendar.FirstDate.ToMonth());

        public UserMonth GetMonth()
            => Garvivik.Client.Logics.Domains.Calendar.Calendar.FirstDate.ToMonth().AddMonths(PageIndex);

        /// <summary>
        /// Returns every week from the one containing the month's first date to the one containing
        /// its last date, using the user's chosen first day of week, so the edge weeks can include
        /// days of the neighbouring months.
        /// </summary>
        public IReadOnlyList<UserWeek> GetWeeks()
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value.ToDayOfWeek();

            var month = GetMonth();

            var start = month.FirstDate;
            var end = month.LastDate;

            var startWeek = UserWeek.FromDate(start, headDayOfWeek);
            var endWeek = UserWeek.FromDate(end, headDayOfWeek);

            // The week count is inclusive; for example, week numbers 100 through 104 give 5 weeks.
            return Enumerable.Range(startWeek.WeekNumber, endWeek.WeekNumber - startWeek.WeekNumber + 1)
                .Select(weekNumber => new UserWeek(weekNumber, headDayOfWeek))
                .ToArray();
        }

        public UserTerm GetTerm()
        {
            var headDayOfWeek = GarvivikApplication.Current.UserContext.UserPreference.HeadDayOfWeek.Value;

            var month = GetMonth();

            var start = month.FirstDate;
            var end = month.LastDate;

            var startWeek = UserWeek.FromDate(start, headDayOfWeek.ToDayOfWeek());
            var endWeek = UserWeek.FromDate(end, headDayOfWeek.ToDayOfWeek());

            // The term runs from the first day of the first week to the last day of the last week,
            // so it matches the days the page shows, not just the month, and the drawer filter
            // uses it.
            return new UserTerm(startWeek.Term.First(), endWeek.Term.Last());
        }
    }
}
