/*
 * Links a calendar label definition to a schedule template under its own label id, with an active
 * flag, as a mutable record that can be copied field by field.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleTemplateLabelData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleTemplateLabelId ScheduleTemplateLabelId { get; set; }
        [NotNull] public ClientScheduleTemplateId ScheduleTemplateId { get; set; }
        [NotNull] public ClientCalendarLabelDefinitionId CalendarLabelDefinitionId { get; set; }
        [NotNull] public bool IsActive { get; set; }

        public override string ToString() => $"ScheduleTemplateLabel({string.Join(", ", ScheduleTemplateLabelId)})";

        public ScheduleTemplateLabelData ShallowClone() => (ScheduleTemplateLabelData)MemberwiseClone();
    }
}
