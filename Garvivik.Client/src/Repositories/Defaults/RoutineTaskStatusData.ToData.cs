/*
 * Maps a RoutineTaskStatusRealmObjectV1 to RoutineTaskStatusData: a task status keyed by RoutineId
 * together with RepeatOrder, plus the time the status changed.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="RoutineTaskStatusData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static RoutineTaskStatusData ToData([NotNull] this RoutineTaskStatusRealmObjectV1 realmObject)
        {
            // RepeatOrder goes through IntToRepeatOrder, the same converter the AnomalyRoutine
            // overload uses, so both records hold the order in the same type. Status is cast to
            // TaskStatus, the enum TaskData also uses. StatusChangedAt is required here.
            return new RoutineTaskStatusData
            {
                RoutineTaskStatusId = new ClientRoutineTaskStatusId(realmObject.RoutineTaskStatusId),
                RoutineId = new ClientRoutineId(realmObject.RoutineId),
                RepeatOrder = RealmConvert.IntToRepeatOrder(realmObject.RepeatOrder),
                IsActive = realmObject.IsActive,
                Status = (TaskStatus)realmObject.Status,
                StatusChangedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.StatusChangedAt),
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
