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

            defaults.UpdateDefaultScheduleType(preferAllday: true);
            Assert.True(CalendarItemCreation.Default().IsAllday);

            defaults.UpdateDefaultScheduleType(preferAllday: false);
            Assert.False(CalendarItemCreation.Default().IsAllday);
        }
    }
}
