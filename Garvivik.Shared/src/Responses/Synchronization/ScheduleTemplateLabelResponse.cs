/*
 * Links one calendar label definition to a schedule template for synchronization, with its own id
 * and an IsActive flag.
 */
using Garvivik.Shared;

namespace Garvivik.Shared.Responses.Synchronization
{
    /// <summary>
    /// Calendar label attached to a schedule template.
    /// </summary>
    public class ScheduleTemplateLabelResponse : SynchronizationResponseBase, IIdentifiable<ScheduleTemplateLabelId>
    {
        public ScheduleTemplateLabelId ScheduleTemplateLabelId { get; set; }
        public ScheduleTemplateId ScheduleTemplateId { get; set; }
        public CalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// The key is ScheduleTemplateLabelId, not ScheduleTemplateId, so a template can have
        /// several label links, each with its own id.
        /// </summary>
        ScheduleTemplateLabelId IIdentifiable<ScheduleTemplateLabelId>.ObjectId => ScheduleTemplateLabelId;
    }
}
