/*
 * Turns a UserAppPreferenceRealmObjectV1 into UserAppPreferenceData, a user's app-level settings:
 * badge type, the ShowOSCalendar flag and the note sort type.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserAppPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserAppPreferenceData ToData([NotNull] this UserAppPreferenceRealmObjectV1 realmObject)
        {
            // UserId is the only identifier; there is no separate preference ID. BadgeType and
            // NoteSortType are cast from stored ints without range checks.
            return new UserAppPreferenceData
            {
                UserId = new UserId(realmObject.UserId),
                BadgeType = (AppBadgeType)realmObject.BadgeType,
                ShowOSCalendar = realmObject.ShowOSCalendar,
                NoteSortType = (NoteSortType)realmObject.NoteSortType,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
