/*
 * Converts a ScheduleRealmObjectV1 into ScheduleData: a schedule in a calendar with its creator,
 * title, start and end, all-day flag, time zone, optional color and attachments, and stamp
 * visibility.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleData ToData([NotNull] this ScheduleRealmObjectV1 realmObject)
        {
            // StartsAt and EndsAt are required and use DateTimeOffsetToUserDateTime, not the
            // client converter used for the bookkeeping timestamps. The schedule times and
            // ClientCreatedAt therefore end up in different types. This method does not check that
            // EndsAt follows StartsAt, and it ignores IsAllDay when converting them. TimeZone is
            // assigned as stored. Color and AttachmentFileSetId are null when their columns are
            // null.
            return new ScheduleData
            {
                ScheduleId = new ClientScheduleId(realmObject.ScheduleId),
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                CreatorUserId = new UserId(realmObject.CreatorUserId),
                Title = realmObject.Title,
                StartsAt = RealmConvert.DateTimeOffsetToUserDateTime(realmObject.StartsAt),
                EndsAt = RealmConvert.DateTimeOffsetToUserDateTime(realmObject.EndsAt),
                IsAllDay = realmObject.IsAllDay,
                TimeZone = realmObject.TimeZone,
                Color = realmObject.Color is { } color7
                    ? RealmConvert.IntToColor(color7)
                    : (Shared.Media.Color?)null,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                Attributes = (ScheduleAttributes)realmObject.Attributes,
                AttachmentFileSetId = realmObject.AttachmentFileSetId is { } attachmentFileSetId9
                    ? new ClientAttachmentFileSetId(attachmentFileSetId9)
                    : (ClientAttachmentFileSetId?)null,
                StampVisibility = realmObject.StampVisibility,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt10
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt10)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
