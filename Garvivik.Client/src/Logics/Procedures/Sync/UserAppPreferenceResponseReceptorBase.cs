/*
 * Merges the server's copy of the current user's app preferences into the local store. The record
 * is keyed only by this receptor's UserId: rejections delete the user's preference row, and
 * lookups ignore the response. After validation, the response fields are applied to a clone of the
 * existing row, or to a new object, and the row is inserted or updated and marked synchronized.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserAppPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserAppPreferenceResponse, UserAppPreferenceData>
    {
        protected UserAppPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserAppPreferenceData? UpdateBySyncResponse([NotNull] UserAppPreferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                // Deletion uses the receptor's UserId because this record has no separate id of
                // its own.
                Repository.PhysicalDeleteUserAppPreference(UserId);
                return null;
            }
            var data = GetOriginalDataOrNull(response);
            var sourceData = data?.ShallowClone() ?? new UserAppPreferenceData();
            sourceData.UserId = UserId;
            sourceData.BadgeType = response.BadgeType;
            sourceData.ShowOSCalendar = response.ShowOSCalendar;
            sourceData.NoteSortType = response.NoteSortType;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserAppPreference(UserId);
                return null;
            }

            if (data == null)
            {
                Repository.Insert(sourceData);
                // Only the synchronization state is updated and no server id is recorded, since
                // the row is identified by UserId alone.
                Repository.UpdateUserAppPreferenceSynchronizationState(sourceData.UserId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateUserAppPreferenceSynchronizationState(sourceData.UserId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// Ignores the response and looks up the single row for this receptor's UserId.
        /// </summary>
        protected virtual UserAppPreferenceData? GetOriginalDataOrNull([NotNull] UserAppPreferenceResponse response)
        {
            return Repository.GetUserAppPreferenceDataOrNull(UserId, false);
        }
    }
}
