/*
 * Turns a ScheduleTemplateReminderRealmObjectV1 into ScheduleTemplateReminderData, a reminder
 * margin stored against a schedule template.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="ScheduleTemplateReminderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static ScheduleTemplateReminderData ToData([NotNull] this ScheduleTemplateReminderRealmObjectV1 realmObject)
        {
            // No UserId is mapped here, unlike ScheduleReminderData, so the reminder is tied only
            // to the template. MarginMinutes goes through IntToMarginMinutes.
            return new ScheduleTemplateReminderData
            {
                ScheduleTemplateReminderId = new ClientScheduleTemplateReminderId(realmObject.ScheduleTemplateReminderId),
                ScheduleTemplateId = new ClientScheduleTemplateId(realmObject.ScheduleTemplateId),
                MarginMinutes = RealmConvert.IntToMarginMinutes(realmObject.MarginMinutes),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
