/*
 * Describes a schedule template for synchronization, with its calendar, a title for the template,
 * a separate title for schedules, and default values.
 */
using Garvivik.Shared;
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Responses.Synchronization
{
    public class ScheduleTemplateResponse: SynchronizationResponseBase, IIdentifiable<ScheduleTemplateId>
    {
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        public CalendarId CalendarId { get; set; }
        public string TemplateTitle { get; set; }
        public string ScheduleTitle { get; set; }
        /// <summary>
        /// Times, all-day flag and color are all nullable, so a template may leave any of them
        /// unset.
        /// </summary>
        public UserTime? StartTime { get; set; }
        public UserTime? EndTime { get; set; }
        public  bool? IsAllDay { get; set; }
        public Color? DefaultColor { get; set; }
        public string Comment { get; set; }
        public string Location { get; set; }

        ScheduleTemplateId  IIdentifiable<ScheduleTemplateId>.ObjectId => ScheduleTemplateId;
    }
}
