/*
 * Gives a schedule template an integer Position. The record is keyed by the template id, which
 * also labels it in ToString.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    public class ScheduleTemplatePositionData : UserDataObjectBase
    {
        [NotNull] public ClientScheduleTemplateId ScheduleTemplateId { get; set; }
        [NotNull] public int Position { get; set; }

        public override string ToString() => $"ScheduleTemplatePosition({string.Join(", ", ScheduleTemplateId)})";

        public ScheduleTemplatePositionData ShallowClone() => (ScheduleTemplatePositionData)MemberwiseClone();
    }
}
