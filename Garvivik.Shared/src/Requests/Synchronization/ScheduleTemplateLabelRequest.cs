/*
 * Attaches a calendar label definition to a schedule template, keyed by its own
 * ScheduleTemplateLabelId and carrying an IsActive flag. ScheduleFamilyLabelRequest does the same
 * for schedules and routines.
 */
using Garvivik.Shared.Media;

namespace Garvivik.Shared.Requests.Synchronization
{
    public class ScheduleTemplateLabelRequest : SynchronizationRequestBase, IIdentifiable<ScheduleTemplateLabelId>
    {
        public ScheduleTemplateLabelId ScheduleTemplateLabelId { get; set; }
        ScheduleTemplateLabelId IIdentifiable<ScheduleTemplateLabelId>.ObjectId => ScheduleTemplateLabelId;
        public RequestProperty<ScheduleTemplateId> ScheduleTemplateId { get; set; }
        public RequestProperty<CalendarLabelDefinitionId> CalendarLabelDefinitionId { get; set; }
        public RequestProperty<bool> IsActive { get; set; }
    }
}
