/*
 * Converts a UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 into its data type. It
 * records a calendar label definition as a user's default for a given DefaultCalendarLabelTarget.
 */
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories.Defaults
{
    internal static partial class RealmObjectToDataExtensions
    {
        /// <summary>
        /// <see cref="UserDefaultCalendarLabelDefinitionPreferenceData"/>に型変換したデータを返します。
        /// </summary>
        [NotNull]
        public static UserDefaultCalendarLabelDefinitionPreferenceData ToData([NotNull] this UserDefaultCalendarLabelDefinitionPreferenceRealmObjectV1 realmObject)
        {
            // DefaultCalendarLabelTarget is cast from its stored int without a check. IsActive is
            // assigned as stored, so an inactive default still converts. CalendarLabelDefinitionId
            // is required and has no null branch.
            return new UserDefaultCalendarLabelDefinitionPreferenceData
            {
                UserDefaultCalendarLabelDefinitionPreferenceId = new ClientUserDefaultCalendarLabelDefinitionPreferenceId(realmObject.UserDefaultCalendarLabelDefinitionPreferenceId),
                UserId = new UserId(realmObject.UserId),
                DefaultCalendarLabelTarget = (DefaultCalendarLabelTarget)realmObject.DefaultCalendarLabelTarget,
                CalendarLabelDefinitionId = new ClientCalendarLabelDefinitionId(realmObject.CalendarLabelDefinitionId),
                IsActive = realmObject.IsActive,
                ClientCreatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientCreatedAt),
                ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(realmObject.ClientUpdatedAt),
                ClientDeletedAt = realmObject.ClientDeletedAt is { } clientDeletedAt1
                    ? RealmConvert.DateTimeOffsetToJstClientDateTime(clientDeletedAt1)
                    : (JstClientDateTime?)null,
            };
        }
    }
}
