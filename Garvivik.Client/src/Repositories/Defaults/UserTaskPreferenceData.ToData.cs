/*
 * Maps a UserTaskPreferenceRealmObjectV1 to UserTaskPreferenceData, a user's color and starred
 * flag for one task.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserTaskPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserTaskPreferenceData ToData([NotNull] this UserTaskPreferenceRealmObjectV1 realmObject)
        {
            // Color is optional: a null column gives null and IntToColor is not called. The shape
            // matches the routine-family overload, except that TaskId is a plain ClientTaskId
            // rather than an AnyOfObjectId.
            return new UserTaskPreferenceData
            {
                UserTaskPreferenceId = new ClientUserTaskPreferenceId(realmObject.UserTaskPreferenceId),
                UserId = new UserId(realmObject.UserId),
                TaskId = new ClientTaskId(realmObject.TaskId),
                Color = realmObject.Color is { } color3
                    ? RealmConvert.IntToColor(color3)
                    : (Shared.Media.Color?)null,
                IsStarred = realmObject.IsStarred,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt4
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt4)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
