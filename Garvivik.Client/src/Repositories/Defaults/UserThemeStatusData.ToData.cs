/*
 * Turns a UserThemeStatusRealmObjectV1 into UserThemeStatusData. It describes a user's theme with
 * optional commodity and SKU IDs, a name, an activation time, a status, an optional UsableUntil
 * and an assignment reason.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserThemeStatusData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserThemeStatusData ToData([NotNull] this UserThemeStatusRealmObjectV1 realmObject)
        {
            // ThemeCommodityId, ThemeCommoditySKUId and UsableUntil are nullable and become null
            // when unset, which skips their constructors or converter. ActivatedAt and UsableUntil
            // come out as JstServerDateTime, while the bookkeeping timestamps are
            // JstClientDateTime. ThemeId is the same type that UserClientPreferenceData holds.
            // Status and Reason are cast without validation.
            return new UserThemeStatusData
            {
                UserThemeStatusId = new ClientUserThemeStatusId(realmObject.UserThemeStatusId),
                UserId = new UserId(realmObject.UserId),
                ThemeId = new ThemeId(realmObject.ThemeId),
                ThemeCommodityId = realmObject.ThemeCommodityId is { } themeCommodityId4
                    ? new ThemeCommodityId(themeCommodityId4)
                    : (ThemeCommodityId?)null,
                ThemeCommoditySKUId = realmObject.ThemeCommoditySKUId is { } themeCommoditySKUId5
                    ? new ThemeCommoditySKUId(themeCommoditySKUId5)
                    : (ThemeCommoditySKUId?)null,
                Name = realmObject.Name,
                ActivatedAt = RealmConvert.DateTimeOffsetToJstServerDateTime(realmObject.ActivatedAt),
                Status = (ThemeStatus)realmObject.Status,
                UsableUntil = realmObject.UsableUntil is { } usableUntil8
                    ? RealmConvert.DateTimeOffsetToJstServerDateTime(usableUntil8)
                    : (JstServerDateTime?)null,
                Reason = (ThemeAssignmentReason)realmObject.Reason,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt9
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt9)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
