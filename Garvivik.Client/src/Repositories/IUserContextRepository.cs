/*
 * Gathers the data that makes up a user's context: users, user clients, app and client
 * preferences, special object references, default reminder and label settings, and plan, stamp set
 * and theme statuses.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Shared;

namespace Garvivik.Client.Repositories
{
    /// <summary>
    /// This also inherits the purchase-status insert and remove methods, so one repository both
    /// reads those statuses and can rewrite them.
    /// </summary>
    public interface IUserContextRepository : IDbRepository, IDisposable, IPurchaseStatusesUpdateRepository
    {
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserData> GetUsers();

        /// <summary>
        /// This returns null when no user is stored, so callers must handle a store with no user.
        /// </summary>
        [CanBeNull]
        UserData GetFirstUserOrNull();

        [NotNull]
        UserClientData GetUserClient(UserClientId userClientId);

        /// <summary>
        /// The flag decides whether deleted user clients are left out of the list.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserClientData> GetUserClients(bool ignoreDeleted);

        [CanBeNull]
        UserPreferenceData GetUserPreferenceOrNull(UserId userId);

        [CanBeNull]
        UserAppPreferenceData GetUserAppPreferenceOrNull(UserId userId);

        [CanBeNull]
        UserClientPreferenceData GetUserClientPreferenceOrNull(UserClientId userClientId);

        /// <summary>
        /// Maps each special reference type to one id, which can be any one of seven client id
        /// types, so callers must check which kind they hold.
        /// </summary>
        [NotNull]
        IReadOnlyDictionary<SpecialObjectReferenceType, AnyOfObjectId<
                ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId,
                ClientDiarybookId, ClientCalendarSetId>>
            GetSpecialObjectReferences(UserId userId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserDefaultAllDayReminderPreferenceData> GetDefaultAllDayReminderPreferences(UserId userId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserDefaultScheduleReminderPreferenceData> GetDefaultScheduleReminderPreferences(UserId userId);

        [CanBeNull]
        DailyReminderPreferenceData GetDailyReminderPreferenceOrNull(UserId userId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceData> GetUserDefaultCalendarLabelDefinitionPreferences(
            UserId userId);

        [CanBeNull]
        CalendarLabelDefinitionData GetCalendarLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id);

        /// <summary>
        /// This lookup takes no id and may return null.
        /// </summary>
        [CanBeNull]
        CalendarLabelDefinitionData GetInboxCalendarLabelDefinitionOrNull();

        /// <summary>
        /// These three status lists have the same element types that the inherited insert methods
        /// take.
        /// </summary>
        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserPlanStatusData> GetUserPlanStatuses(UserId userId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserStampSetStatusData> GetUserStampSetStatuses(UserId userId);

        [NotNull]
        [ItemNotNull]
        IReadOnlyList<UserThemeStatusData> GetUserThemeStatuses(UserId userId);
    }
}
