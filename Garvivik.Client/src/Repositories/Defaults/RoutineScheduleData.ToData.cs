/*
 * Builds RoutineScheduleData from a RoutineScheduleRealmObjectV1: the schedule-side details of a
 * routine, namely calendar, color, comment, location, attachments and stamp visibility.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineScheduleData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineScheduleData ToData([NotNull] this RoutineScheduleRealmObjectV1 realmObject)
        {
            // CalendarId is required here, while the AnomalyScheduleData overload treats it as
            // optional, so every routine schedule maps to a calendar ID. Color and
            // AttachmentFileSetId become null when their columns are null. StampVisibility is
            // assigned as stored. Attributes is cast to RoutineScheduleAttributes without a check.
            return new RoutineScheduleData
            {
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                IsActive = realmObject.IsActive,
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                Color = realmObject.Color is { } color3
                    ? RealmConvert.IntToColor(color3)
                    : (Shared.Media.Color?)null,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                Attributes = (RoutineScheduleAttributes)realmObject.Attributes,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId6
                    ? new ClientAttachmentFileSetId(attachmentFileSetId6)
                    : (ClientAttachmentFileSetId?)null,
                StampVisibility = realmObject.StampVisibility,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt7
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt7)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
