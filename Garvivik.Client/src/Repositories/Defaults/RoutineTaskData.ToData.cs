/*
 * Converts a RoutineTaskRealmObjectV1 into RoutineTaskData: the task-side details of a routine,
 * namely project, calendar color, attributes, comment, location and attachments.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineTaskData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineTaskData ToData([NotNull] this RoutineTaskRealmObjectV1 realmObject)
        {
            // ProjectId is required, so every routine task maps to a project ID; in the
            // anomaly-task overload it may be null. CalendarColor and AttachmentFileSetId fall
            // back to null when absent, and IntToColor is called only for a stored color.
            // Attributes is cast to RoutineTaskAttributes without a check.
            return new RoutineTaskData
            {
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                IsActive = realmObject.IsActive,
                ProjectId = new ClientProjectId(realmObject.ProjectId),
                CalendarColor = realmObject.CalendarColor is { } calendarColor3
                    ? RealmConvert.IntToColor(calendarColor3)
                    : (Shared.Media.Color?)null,
                Attributes = (RoutineTaskAttributes)realmObject.Attributes,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId6
                    ? new ClientAttachmentFileSetId(attachmentFileSetId6)
                    : (ClientAttachmentFileSetId?)null,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt7
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt7)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
