/*
 * Converts a TaskRealmObjectV1 into TaskData, a task in a project that may sit in a hierarchy
 * through ParentTaskId, RootTaskId and HierarchicalLevel. It also carries optional start and end
 * times, a status with its change time, color, comment, location and attachments.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="TaskData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static TaskData ToData([NotNull] this TaskRealmObjectV1 realmObject)
        {
            // StartsAt, EndsAt, StatusChangedAt, CalendarColor, AttachmentFileSetId and
            // ParentTaskId each use the `is { }` pattern. They become null when unset, and their
            // converters or constructors are skipped. StartsAt and EndsAt become UserDateTime,
            // while StatusChangedAt becomes JstClientDateTime. RootTaskId is required even though
            // ParentTaskId is not. This method does not check that HierarchicalLevel agrees with
            // whether ParentTaskId is set. Status is cast to TaskStatus without validation.
            return new TaskData
            {
                TaskId = new ClientTaskId(realmObject.TaskId),
                ProjectId = new ClientProjectId(realmObject.ProjectId),
                CreatorUserId = new UserId(realmObject.CreatorUserId),
                Title = realmObject.Title,
                StartsAt = realmObject.StartsAt is { } startsAt7
                    ? RealmConvert.DateTimeOffsetToUserDateTime(startsAt7)
                    : (UserDateTime?)null,
                EndsAt = realmObject.EndsAt is { } endsAt8
                    ? RealmConvert.DateTimeOffsetToUserDateTime(endsAt8)
                    : (UserDateTime?)null,
                IsAllDay = realmObject.IsAllDay,
                TimeZone = realmObject.TimeZone,
                Status = (TaskStatus)realmObject.Status,
                StatusChangedAt = realmObject.StatusChangedAt is { } statusChangedAt9
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(statusChangedAt9)
                    : (JstClientDateTime?)null,
                Attributes = (TaskAttributes)realmObject.Attributes,
                CalendarColor = realmObject.CalendarColor is { } calendarColor10
                    ? RealmConvert.IntToColor(calendarColor10)
                    : (Shared.Media.Color?)null,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId11
                    ? new ClientAttachmentFileSetId(attachmentFileSetId11)
                    : (ClientAttachmentFileSetId?)null,
                HierarchicalLevel = realmObject.HierarchicalLevel,
                ParentTaskId = realmObject.ParentTaskId is { } parentTaskId12
                    ? new ClientTaskId(parentTaskId12)
                    : (ClientTaskId?)null,
                RootTaskId = new ClientTaskId(realmObject.RootTaskId),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt13
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt13)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
