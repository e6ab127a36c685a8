/*
 * Merges one server sync response for the user's default all-day reminder margin into the local
 * store. After validation, the margin and timestamps are applied to a clone of the existing row,
 * or to a new object, with the owner taken from this receptor's UserId. The row is then inserted
 * or updated and marked synchronized with its server id. If validation or correction fails, the
 * rejection is reported, the record keyed by the response's id is physically deleted, and null is
 * returned. No ids need resolving and no duplicate check is made.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserDefaultAllDayReminderPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserDefaultAllDayReminderPreferenceResponse, UserDefaultAllDayReminderPreferenceData>
    {
        protected UserDefaultAllDayReminderPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserDefaultAllDayReminderPreferenceData? UpdateBySyncResponse([NotNull] UserDefaultAllDayReminderPreferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserDefaultAllDayReminderPreference(response.UserDefaultAllDayReminderPreferenceId);
                return null;
            }
            var data = GetOriginalDataOrNull(response);
            var sourceData = data?.ShallowClone() ?? new UserDefaultAllDayReminderPreferenceData();
            // The owner is always this receptor's UserId, whatever the response carries.
            sourceData.UserId = UserId;
            sourceData.MarginMinutes = response.MarginMinutes;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            // Gets the merged copy along with the original row, which is null for a new record. A
            // null result rejects the response and deletes the record.
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserDefaultAllDayReminderPreference(response.UserDefaultAllDayReminderPreferenceId);
                return null;
            }

            // A null original means insert and anything else means update. Both branches then
            // store the response's server id and the Synchronized state.
            if (data == null)
            {
                Repository.Insert(sourceData);
                Repository.UpdateUserDefaultAllDayReminderPreferenceServerIdAndSynchronizationState(sourceData.UserDefaultAllDayReminderPreferenceId, response.UserDefaultAllDayReminderPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateUserDefaultAllDayReminderPreferenceServerIdAndSynchronizationState(sourceData.UserDefaultAllDayReminderPreferenceId, response.UserDefaultAllDayReminderPreferenceId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// The default lookup is by the response's preference id only.
        /// </summary>
        protected virtual UserDefaultAllDayReminderPreferenceData? GetOriginalDataOrNull([NotNull] UserDefaultAllDayReminderPreferenceResponse response)
        {
            return Repository.GetUserDefaultAllDayReminderPreferenceDataOrNull(response.UserDefaultAllDayReminderPreferenceId, false);
        }
    }
}
