using Garvivik.Client;
using Garvivik.Shared;
using Xunit;

namespace Garvivik.Tests.Client
{
    /// <summary>
    /// Calendar items are keyed and sorted by ScheduleFamilyId: each occurrence of a routine is its
    /// own item, and kinds sort before ids.
    /// </summary>
    public class FamilyIdTests
    {
        public FamilyIdTests()
        {
            // As the app does at start, so client ids can be made and read through ObjectId.
            ClientObjectId.Initialize();
        }

        [Fact]
        public void Routine_occurrences_are_distinct_items()
        {
            var first = new ScheduleFamilyId(new ClientRoutineId(5), new RepeatOrder(1));
            var again = new ScheduleFamilyId(new ClientRoutineId(5), new RepeatOrder(1));
            var second = new ScheduleFamilyId(new ClientRoutineId(5), new RepeatOrder(2));

            Assert.True(first == again);
            Assert.Equal(first.GetHashCode(), again.GetHashCode());
            Assert.True(first != second);
            Assert.True(first.CompareTo(second) < 0);
        }

        [Fact]
        public void Kind_orders_before_id()
        {
            var schedule = new ScheduleFamilyId(new ClientScheduleId(1000));
            var routine = new ScheduleFamilyId(new ClientRoutineId(1), new RepeatOrder(0));
            var anomaly = new ScheduleFamilyId(new ClientAnomalyRoutineId(1));

            Assert.True(schedule.CompareTo(routine) < 0);
            Assert.True(routine.CompareTo(anomaly) < 0);
            Assert.False(new ScheduleFamilyId(new ClientScheduleId(1)) == new ScheduleFamilyId(new ClientAnomalyRoutineId(1)));
        }
    }
}
