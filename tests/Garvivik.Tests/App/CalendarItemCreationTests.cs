/*
 * Two checks on how new calendar items and the monthly calendar begin. The first shows that a
 * stored preference decides whether CalendarItemCreation.Default gives an all-day item. The second
 * shows that a calendar view model opened on a date far from today pages to that date's month. The
 * view model needs an IViewStateLifecycle, which a minimal nested class supplies.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Android.OS;
using Garvivik.Client.Diagnostics;
using Garvivik.Client.Droid.Infrastructures;
using Garvivik.Client.Droid.ViewModels;
using Garvivik.Client.Logics.Domains;
using Garvivik.Client.Logics.Procedures.Miscellaneous;
using Xunit;

namespace Garvivik.Tests.App
{
    [Collection(CurrentApplication.Name)]
    public class CalendarItemCreationTests : IClassFixture<PlannerApp>
    {
        private readonly PlannerApp _app;

        public CalendarItemCreationTests(PlannerApp app) => _app = app;

        /// <summary>The kind chosen in Defaults for new items is the one a new item starts as.</summary>
        [Fact]
        public void New_item_starts_all_day_only_when_the_user_prefers_all_day()
        {
            _app.Use();
            var defaults = new CalendarItemCreationDefaults();

            // Both settings are tried in turn on one defaults object, so the test fails if Default
            // ignores the preference and always returns the same kind.
            defaults.UpdateDefaultScheduleType(preferAllday: true);
            Assert.True(CalendarItemCreation.Default().IsAllday);

            defaults.UpdateDefaultScheduleType(preferAllday: false);
            Assert.False(CalendarItemCreation.Default().IsAllday);
        }

        /// <summary>
        /// A minimal lifecycle for the view model. Its state streams never emit, so nothing is
        /// saved or restored. Its profiler session is null, and every string resource resolves to
        /// an empty string.
        /// </summary>
        private sealed class ScreenLifecycle : IViewStateLifecycle
        {
            public string StateHolderKey => "test";
            public IObservable<Bundle> SaveInstanceState => Observable.Never<Bundle>();
            public IObservable<Bundle> RestoreInstanceState => Observable.Never<Bundle>();
            public IProfilerSession ProfilerSession => null;
            public string Resolve(int stringResourceId) => string.Empty;
        }

        /// <summary>The monthly calendar opened for a date shows that date's month, not today's.</summary>
        [Fact]
        public async Task Monthly_calendar_opened_for_a_date_shows_the_month_of_that_date()
        {
            _app.Use();
            // 100 days is longer than any month, so the target month always differs from the
            // current one. A view model that ignored the date would therefore fail the final
            // check.
            var date = _app.Clock.Now().UserDate.AddDays(100);
            using var viewModel = new HorizontalCalendarViewModel(new ScreenLifecycle());

            await viewModel.InitializeAsync(date, DrawerVisibility.Hidden);

            Assert.Equal(date.ToMonth(), viewModel.CurrentPageInfo.Value.GetMonth());
        }
    }
}
