namespace Garvivik.Shared.Responses
{
    /// <summary>
    /// Master row for one schedule in a read-only calendar, found by ReadOnlyCalendarId, with a
    /// title, start and end in user time, and an all-day flag.
    /// </summary>
    public class ReadOnlyScheduleMasterResponse : MasterResponseBase
    {
        public ReadOnlyScheduleId ReadOnlyScheduleId { get; set; }
        public ReadOnlyCalendarId ReadOnlyCalendarId { get; set; }
        public string Title { get; set; }
        public UserDateTime StartsAt { get; set; }
        public UserDateTime EndsAt { get; set; }
        public bool IsAllDay { get; set; }
    }
}
