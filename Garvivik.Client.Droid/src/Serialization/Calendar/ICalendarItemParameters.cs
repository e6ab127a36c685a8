/*
 * Lets MessagePack serialize any of eight parameter classes through one interface and load a
 * calendar item back from them.
 */
using MessagePack;
using Garvivik.Client.Logics;
using Garvivik.Client.Logics.Domains.Calendar;
using Garvivik.Client.Logics.Domains.ToDo;
using Garvivik.Shared;

namespace Garvivik.Client.Droid.Serialization.Calendar
{
    /// <summary>
    /// Each union key is written with the data, so renumbering a key breaks reading values already
    /// stored.
    /// </summary>
    [Union(0, typeof(ScheduleParameters))]
    [Union(1, typeof(RoutineItemParameters))]
    [Union(2, typeof(AnomalyRoutineItemParameters))]
    [Union(3, typeof(ReadOnlyScheduleParameters))]
    [Union(4, typeof(CalendarProviderScheduleParameters))]
    [Union(5, typeof(TaskParameters))]
    [Union(6, typeof(DiaryParameters))]
    [Union(7, typeof(StampParameters))]
    public interface ICalendarItemParameters
    {
        ICalendarItem? LoadOrNull();
    }
}
