/*
 * Applies one server sync response for a diarybook to local storage. It validates the response and
 * builds the new state from any stored record by setting the name, attributes and client
 * timestamps. CorrectUpdatedDataOrNull may veto that state. Otherwise the diarybook is inserted or
 * updated, marked Synchronized, and handed to PostProcess. A rejection physically deletes the row
 * keyed by the response id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class DiarybookResponseReceptorBase :
        SyncResponseReceptorBase<DiarybookResponse, DiarybookData>
    {
        protected DiarybookResponseReceptorBase(UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        public override DiarybookData UpdateBySyncResponse([NotNull] DiarybookResponse response)
        {
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                this.Repository.PhysicalDeleteDiarybook(response.DiarybookId);

                return null;
            }

            // A diarybook refers to no other ids, so nothing needs resolving before the stored
            // record is looked up.
            var originalData = this.GetOriginalDataOrNull(response);
            var updateData = (originalData != null
                                 ? originalData.ShallowClone()
                                 : new DiarybookData())
                             .ActLet(it =>
                             {
                                 it.Name = response.Name;
                                 it.Attributes = response.Attributes;

                                 it.ClientCreatedAt = response.ClientCreatedAt;
                                 it.ClientUpdatedAt = response.ClientUpdatedAt;
                                 it.ClientDeletedAt = response.ClientDeletedAt;
                             });

            // A null here rejects the response, which also removes its row.
            updateData = this.CorrectUpdatedDataOrNull(updateData, response, originalData);
            if (updateData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                this.Repository.PhysicalDeleteDiarybook(response.DiarybookId);

                return null;
            }

            // A diarybook has no duplicate check, so the write follows the hook directly; a
            // missing stored record means insert.
            if (originalData == null)
            {
                // 新規作成として操作する
                this.Repository.Insert(updateData);
                this.Repository.UpdateDiarybookServerIdAndSynchronizationState(updateData.DiarybookId,
                    response.DiarybookId, SynchronizationState.Synchronized);
            }
            else
            {
                // 更新として操作
                this.Repository.Update(updateData);
                this.Repository.UpdateDiarybookServerIdAndSynchronizationState(updateData.DiarybookId,
                    response.DiarybookId, SynchronizationState.Synchronized);
            }

            this.PostProcess(updateData, response, originalData);

            return updateData;
        }

        /// <summary>
        /// The default lookup uses the response's diarybook id only.
        /// </summary>
        [CanBeNull]
        protected virtual DiarybookData GetOriginalDataOrNull([NotNull] DiarybookResponse response)
            => this.Repository.GetDiarybookDataOrNull(response.DiarybookId, false);
    }
}
