/*
 * Maps a TaskReminderRealmObjectV1 to TaskReminderData: a user's reminder on a task, with a
 * reminder type and a margin in minutes.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="TaskReminderData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static TaskReminderData ToData([NotNull] this TaskReminderRealmObjectV1 realmObject)
        {
            // TaskReminderType is a direct cast, so an unknown stored code becomes an undefined
            // enum value rather than an error. MarginMinutes is converted by IntToMarginMinutes.
            return new TaskReminderData
            {
                TaskReminderId = new ClientTaskReminderId(realmObject.TaskReminderId),
                UserId = new UserId(realmObject.UserId),
                TaskId = new ClientTaskId(realmObject.TaskId),
                TaskReminderType = (TaskReminderType)realmObject.TaskReminderType,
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
