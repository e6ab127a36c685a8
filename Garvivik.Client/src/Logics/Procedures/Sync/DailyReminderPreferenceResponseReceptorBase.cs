/*
 * Applies one server sync response for a daily reminder preference to local storage. It validates
 * the response, starts from any stored record, and writes the enabled flag, ringtone, margin
 * minutes and client timestamps. It then lets CorrectUpdatedDataOrNull veto the result and keeps a
 * single row per user and user client. Finally it inserts or updates, marks the record
 * Synchronized and calls PostProcess. A rejection deletes the row keyed by the response id and
 * returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class DailyReminderPreferenceResponseReceptorBase :
        SyncResponseReceptorBase<DailyReminderPreferenceResponse, DailyReminderPreferenceData>
    {
        protected DailyReminderPreferenceResponseReceptorBase(UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        public override DailyReminderPreferenceData UpdateBySyncResponse([NotNull] DailyReminderPreferenceResponse response)
        {
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                this.Repository.PhysicalDeleteDailyReminderPreference(response.DailyReminderPreferenceId);

                return null;
            }

            var originalData = this.GetOriginalDataOrNull(response);
            var updateData = (originalData != null
                                 ? originalData.ShallowClone()
                                 : new DailyReminderPreferenceData())
                             .ActLet(it =>
                             {
                                 // The owner comes from the receptor's UserId, not from the
                                 // response, so the stored row and the duplicate lookup below use
                                 // the same user.
                                 it.UserId = this.UserId;
                                 it.UserClientId = response.UserClientId;
                                 it.IsEnabled = response.IsEnabled;
                                 it.Ringtone = response.Ringtone;
                                 it.MarginMinutes = response.MarginMinutes;

                                 it.ClientCreatedAt = response.ClientCreatedAt;
                                 it.ClientUpdatedAt = response.ClientUpdatedAt;
                                 it.ClientDeletedAt = response.ClientDeletedAt;
                             });

            // Null from the hook rejects the response, and the row for its id is physically
            // deleted.
            updateData = this.CorrectUpdatedDataOrNull(updateData, response, originalData);
            if (updateData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                this.Repository.PhysicalDeleteDailyReminderPreference(response.DailyReminderPreferenceId);

                return null;
            }

            // One preference row is kept for a user and user client pair. If a different row
            // already has the same pair, it is physically deleted before the write.
            var duplicated =
                this.Repository.GetDailyReminderPreferenceDataByUserIdAndUserClientIdOrNull(
                    this.UserId, response.UserClientId, ignoreDeleted: true);
            if (duplicated != null && duplicated.DailyReminderPreferenceId != updateData.DailyReminderPreferenceId)
            {
                this.Repository.PhysicalDeleteDailyReminderPreference(duplicated.DailyReminderPreferenceId);
            }

            // A stored record decides update; otherwise the data is inserted. Either way the local
            // id is bound to the response id as Synchronized.
            if (originalData == null)
            {
                // 新規作成として操作
                this.Repository.Insert(updateData);
                this.Repository.UpdateDailyReminderPreferenceServerIdAndSynchronizationState(updateData.DailyReminderPreferenceId,
                    response.DailyReminderPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                // 更新として操作
                this.Repository.Update(updateData);
                this.Repository.UpdateDailyReminderPreferenceServerIdAndSynchronizationState(updateData.DailyReminderPreferenceId,
                    response.DailyReminderPreferenceId, SynchronizationState.Synchronized);
            }

            this.PostProcess(updateData, response, originalData);

            return updateData;
        }

        /// <summary>
        /// The default looks the preference up by the response's id only.
        /// </summary>
        [CanBeNull]
        protected virtual DailyReminderPreferenceData GetOriginalDataOrNull([NotNull] DailyReminderPreferenceResponse response)
            => this.Repository.GetDailyReminderPreferenceDataOrNull(response.DailyReminderPreferenceId, false);
    }
}
