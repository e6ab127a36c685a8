/*
 * Reads the user's account, client, preference, reminder, label and purchase-status records, and
 * lets purchase statuses be inserted and cleared. Most queries call the inherited enumerate or get
 * helpers in ascending order. List results are materialized with ToArray, so callers hold a fixed
 * copy rather than a lazy query. Typed ids are unwrapped with UnsafeGetValue before being compared
 * in filter expressions. Writes go straight to the base InsertData and removal helpers, one record
 * type per call.
 */
using Garvivik.Shared;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace Garvivik.Client.Repositories.Defaults
{
    internal class DefaultUserContextRepository : DefaultDbRepositoryBase, IUserContextRepository, IPurchaseStatusesUpdateRepository
    {
        public DefaultUserContextRepository(DefaultDbRepositoryConstructionArgs args)
            : base(args)
        {
        }

        public IReadOnlyList<UserData> GetUsers()
            => EnumerateUserData(null, null, OrderMode.Ascending, true).ToArray();

        /// <summary>
        /// Returns null when no user record exists; with several, the first in ascending order
        /// wins.
        /// </summary>
        public UserData? GetFirstUserOrNull()
            => EnumerateUserData(null, null, OrderMode.Ascending, true).FirstOrDefault();

        public UserClientData GetUserClient(UserClientId userClientId)
            => GetUserClientData(userClientId, true);

        public IReadOnlyList<UserClientData> GetUserClients(bool ignoreDeleted)
            => EnumerateUserClientData(null, null, OrderMode.Ascending, ignoreDeleted).ToArray();

        public UserPreferenceData? GetUserPreferenceOrNull(UserId userId)
            => GetUserPreferenceDataOrNull(userId, true);

        public UserAppPreferenceData? GetUserAppPreferenceOrNull(UserId userId)
            => GetUserAppPreferenceDataOrNull(userId, true);

        public UserClientPreferenceData? GetUserClientPreferenceOrNull(UserClientId userClientId)
            => GetUserClientPreferenceDataOrNull(userClientId, true);

        public IReadOnlyDictionary<SpecialObjectReferenceType, AnyOfObjectId<ClientCalendarId, ClientProjectFolderId, ClientProjectId, ClientNoteFolderId, ClientNotebookId, ClientDiarybookId, ClientCalendarSetId>>
            GetSpecialObjectReferences(UserId userId)
        {
            // The raw id is captured as a plain value for the filter to compare against.
            // ToDictionary throws ArgumentException if two rows share an ObjectReferenceType, so
            // each user is expected to have at most one reference per type.
            var rawUserId = UserId.UnsafeGetValue(userId);
            return EnumerateUserSpecialObjectReferenceData(
                x => x.UserId == rawUserId,
                null,
                OrderMode.Ascending,
                true).ToDictionary(
                    x => x.ObjectReferenceType,
                    x => x.ObjectId);
        }

        public IReadOnlyList<UserDefaultAllDayReminderPreferenceData> GetDefaultAllDayReminderPreferences(UserId userId)
            => EnumerateUserDefaultAllDayReminderPreferenceDataByUserId(userId, null, null, OrderMode.Ascending).ToArray();

        public IReadOnlyList<UserDefaultScheduleReminderPreferenceData> GetDefaultScheduleReminderPreferences(UserId userId)
            => EnumerateUserDefaultScheduleReminderPreferenceDataByUserId(userId, null, null, OrderMode.Ascending).ToArray();

        public DailyReminderPreferenceData? GetDailyReminderPreferenceOrNull(UserId userId)
        {
            var rawUserId = UserId.UnsafeGetValue(userId);
            // The UserClientId == 0 condition keeps only rows with a zero client id. Of those, the
            // first in ascending order is returned, or null if there are none.
            return EnumerateDailyReminderPreferenceData(
                x => x.UserId == rawUserId && x.UserClientId == 0,
                null,
                OrderMode.Ascending,
                true).FirstOrDefault();
        }

        public IReadOnlyList<UserDefaultCalendarLabelDefinitionPreferenceData> GetUserDefaultCalendarLabelDefinitionPreferences(UserId userId)
        {
            var rawUserId = UserId.UnsafeGetValue(userId);
            return EnumerateUserDefaultCalendarLabelDefinitionPreferenceData(
                x => x.UserId == rawUserId,
                null,
                OrderMode.Ascending,
                true).ToArray();
        }

        public CalendarLabelDefinitionData? GetCalendarLabelDefinitionOrNull(ClientCalendarLabelDefinitionId id)
            => GetCalendarLabelDefinitionDataOrNull(id, true);

        public CalendarLabelDefinitionData? GetInboxCalendarLabelDefinitionOrNull()
            => EnumerateCalendarLabelDefinitionData(null, null, OrderMode.Ascending, true)
                .FirstOrDefault(x => x.Attributes.HasFlag(CalendarLabelDefinitionAttributes.Inbox));

        public IReadOnlyList<UserPlanStatusData> GetUserPlanStatuses(UserId userId)
            => EnumerateUserPlanStatusDataByUserId(userId, null, null, OrderMode.Ascending).ToArray();

        public IReadOnlyList<UserStampSetStatusData> GetUserStampSetStatuses(UserId userId)
            => EnumerateUserStampSetStatusDataByUserId(userId, null, null, OrderMode.Ascending).ToArray();

        public IReadOnlyList<UserThemeStatusData> GetUserThemeStatuses(UserId userId)
            => EnumerateUserThemeStatusDataByUserId(userId, null, null, OrderMode.Ascending).ToArray();

        /// <summary>
        /// These Insert overloads add rows through InsertData without looking for existing ones
        /// here, so callers must clear old statuses themselves to avoid keeping both.
        /// </summary>
        public void Insert(UserPlanStatusData data)
        {
            InsertData(data);
        }

        public void Insert(UserStampSetStatusData data)
        {
            InsertData(data);
        }

        public void Insert(UserThemeStatusData data)
        {
            InsertData(data);
        }

        /// <summary>
        /// Deletes every stored plan status with no user filter, unlike GetUserPlanStatuses, which
        /// reads one user's rows.
        /// </summary>
        public void RemoveAllUserPlanStatuses()
        {
            RemoveAllRealmObjects<UserPlanStatusRealmObjectV1>();
        }

        public void RemoveNonBuiltinUserStampSetStatuses()
        {
            // Reason is stored as an int, so the enum is cast for the comparison. Rows whose
            // Reason equals Builtin are kept, and all others are deleted regardless of user.
            RemoveRealmObject<UserStampSetStatusRealmObjectV1>(x => x.Reason != (int)StampSetAssignmentReason.Builtin);
        }

        public void RemoveAllUserStampSetStatuses()
        {
            RemoveAllRealmObjects<UserStampSetStatusRealmObjectV1>();
        }

        public void RemoveAllUserThemeStatuses()
        {
            RemoveAllRealmObjects<UserThemeStatusRealmObjectV1>();
        }
    }
}
