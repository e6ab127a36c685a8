/*
 * Converts a UserStampSetStatusRealmObjectV1 into UserStampSetStatusData. It describes a user's
 * stamp set with optional commodity and SKU IDs, a name, an activation time, a status, an optional
 * UsableUntil and an assignment reason.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserStampSetStatusData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserStampSetStatusData ToData([NotNull] this UserStampSetStatusRealmObjectV1 realmObject)
        {
            // StampSetCommodityId, StampSetCommoditySKUId and UsableUntil use the `is { }`
            // pattern, so each is null when unset. A null UsableUntil stays null and is not
            // replaced by any default. ActivatedAt and UsableUntil use
            // DateTimeOffsetToJstServerDateTime and come out as JstServerDateTime. Status and
            // Reason are cast without checks. The UserThemeStatus overload has the same layout.
            return new UserStampSetStatusData
            {
                UserStampSetStatusId = new ClientUserStampSetStatusId(realmObject.UserStampSetStatusId),
                UserId = new UserId(realmObject.UserId),
                StampSetId = new StampSetId(realmObject.StampSetId),
                StampSetCommodityId = realmObject.StampSetCommodityId is { } stampSetCommodityId4
                    ? new StampSetCommodityId(stampSetCommodityId4)
                    : (StampSetCommodityId?)null,
                StampSetCommoditySKUId = realmObject.StampSetCommoditySKUId is { } stampSetCommoditySKUId5
                    ? new StampSetCommoditySKUId(stampSetCommoditySKUId5)
                    : (StampSetCommoditySKUId?)null,
                Name = realmObject.Name,
                ActivatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(realmObject.ActivatedAt),
                Status = (StampSetStatus)realmObject.Status,
                UsableUntil = realmObject.UsableUntil is { } usableUntil8
                    ? RealmConvert.DateTimeOffsetToJstServerDateTime(usableUntil8)
                    : (JstServerDateTime?)null,
                Reason = (StampSetAssignmentReason)realmObject.Reason,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt9
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt9)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
