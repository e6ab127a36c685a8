/*
 * Maps a ScheduleTemplateLabelRealmObjectV1 to ScheduleTemplateLabelData, a link between one
 * schedule template and one calendar label definition.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleTemplateLabelData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleTemplateLabelData ToData([NotNull] this ScheduleTemplateLabelRealmObjectV1 realmObject)
        {
            // All three IDs are required and are wrapped without null checks. IsActive is assigned
            // as stored, so an inactive link still converts. ClientDeletedAt is null unless the
            // row records a deletion.
            return new ScheduleTemplateLabelData
            {
                ScheduleTemplateLabelId = new ClientScheduleTemplateLabelId(realmObject.ScheduleTemplateLabelId),
                ScheduleTemplateId = new ClientScheduleTemplateId(realmObject.ScheduleTemplateId),
                CalendarLabelDefinitionId = new ClientCalendarLabelDefinitionId(realmObject.CalendarLabelDefinitionId),
                IsActive = realmObject.IsActive,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
