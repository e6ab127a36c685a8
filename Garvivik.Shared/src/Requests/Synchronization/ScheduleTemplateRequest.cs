/*
 * Carries a schedule template keyed by a plain ScheduleTemplateId: its calendar, its template
 * title and a separate ScheduleTitle, nullable times of day, an all-day flag, a default color, a
 * comment and a location.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleTemplateRequest : SynchronizationRequestBase, IIdentifiable<ScheduleTemplateId>
    {
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        ScheduleTemplateId IIdentifiable<ScheduleTemplateId>.ObjectId => ScheduleTemplateId;
        public RequestProperty<CalendarId> CalendarId { get; set; }
        public RequestProperty<string> TemplateTitle { get; set; }
        public RequestProperty<string> ScheduleTitle { get; set; }
        public RequestProperty<UserTime?> StartTime { get; set; }
        public RequestProperty<UserTime?> EndTime { get; set; }
        /// <summary>
        /// IsAllDay is nullable here, unlike in ScheduleRequest and RoutineRequest.
        /// </summary>
        public RequestProperty<bool?> IsAllDay { get; set; }
        public RequestProperty<Color?> DefaultColor { get; set; }
        public RequestProperty<string> Comment { get; set; }
        public RequestProperty<string> Location { get; set; }
    }
}
