/*
 * Produces AnomalyTaskData from an AnomalyTaskRealmObjectV1. It maps the task-side details of an
 * anomaly routine: project, calendar color, attributes, comment, location and attachment set.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="AnomalyTaskData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static AnomalyTaskData ToData([NotNull] this AnomalyTaskRealmObjectV1 realmObject)
        {
            // ProjectId is optional here, unlike the RoutineTaskData overload. A null stored
            // project gives a null ClientProjectId? and no ID is constructed. CalendarColor and
            // AttachmentFileSetId follow the same rule. Attributes is cast directly to
            // AnomalyTaskAttributes, so any stored integer is accepted. Comment and Location are
            // assigned as stored, null included.
            return new AnomalyTaskData
            {
                AnomalyRoutineId = new ClientAnomalyRoutineId(realmObject.AnomalyRoutineId),
                IsActive = realmObject.IsActive,
                ProjectId = realmObject.ProjectId is { } projectId3
                    ? new ClientProjectId(projectId3)
                    : (ClientProjectId?)null,
                CalendarColor = realmObject.CalendarColor is { } calendarColor4
                    ? RealmConvert.IntToColor(calendarColor4)
                    : (Shared.Media.Color?)null,
                Attributes = (AnomalyTaskAttributes)realmObject.Attributes,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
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
