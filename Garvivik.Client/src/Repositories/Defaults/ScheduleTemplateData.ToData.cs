/*
 * Converts a ScheduleTemplateRealmObjectV1 into ScheduleTemplateData. It holds a TemplateTitle and
 * a separate ScheduleTitle, optional start and end times, an all-day flag, an optional default
 * color, a comment and a location.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleTemplateData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleTemplateData ToData([NotNull] this ScheduleTemplateRealmObjectV1 realmObject)
        {
            // StartTime and EndTime are int columns converted by IntToUserTime only when present,
            // giving UserTime values rather than the UserDateTime used by ScheduleData.
            // DefaultColor is optional here, unlike CalendarData's required DefaultColor, so a
            // null column yields null. CalendarId and UserId are both required.
            return new ScheduleTemplateData
            {
                ScheduleTemplateId = new ClientScheduleTemplateId(realmObject.ScheduleTemplateId),
                CalendarId = new ClientCalendarId(realmObject.CalendarId),
                UserId = new UserId(realmObject.UserId),
                TemplateTitle = realmObject.TemplateTitle,
                ScheduleTitle = realmObject.ScheduleTitle,
                StartTime = realmObject.StartTime is { } startTime4
                    ? RealmConvert.IntToUserTime(startTime4)
                    : (UserTime?)null,
                EndTime = realmObject.EndTime is { } endTime5
                    ? RealmConvert.IntToUserTime(endTime5)
                    : (UserTime?)null,
                IsAllDay = realmObject.IsAllDay,
                DefaultColor = realmObject.DefaultColor is { } defaultColor7
                    ? RealmConvert.IntToColor(defaultColor7)
                    : (Shared.Media.Color?)null,
                Comment = realmObject.Comment,
                Location = realmObject.Location,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt8
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt8)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
