/*
 * Converts an AnomalyScheduleRealmObjectV1 into AnomalyScheduleData, the schedule-side details
 * attached to an anomaly routine. The optional calendar, color and attachment set references map
 * to nullable values, and the timestamps go through RealmConvert.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AnomalyScheduleData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AnomalyScheduleData ToData([NotNull] this AnomalyScheduleRealmObjectV1 realmObject)
        {
            // CalendarId, Color and AttachmentFileSetId each use the `is { }` pattern and become
            // null when the stored value is null. A row without its own color therefore yields
            // Color == null, not a color built by IntToColor. When a color is present, IntToColor
            // converts it. StampVisibility is assigned as stored, and Attributes is a bare enum
            // cast with no validation.
            return new AnomalyScheduleData
            {
                AnomalyRoutineId = new ClientAnomalyRoutineId(realmObject.AnomalyRoutineId),
                IsActive = realmObject.IsActive,
                CalendarId = realmObject.CalendarId is { } calendarId3
                    ? new ClientCalendarId(calendarId3)
                    : (ClientCalendarId?)null,
                Color = realmObject.Color is { } color4
                    ? RealmConvert.IntToColor(color4)
                    : (Shared.Media.Color?)null,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                Attributes = (AnomalyScheduleAttributes)realmObject.Attributes,
                StampVisibility = realmObject.StampVisibility,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId5
                    ? new ClientAttachmentFileSetId(attachmentFileSetId5)
                    : (ClientAttachmentFileSetId?)null,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt6
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt6)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
