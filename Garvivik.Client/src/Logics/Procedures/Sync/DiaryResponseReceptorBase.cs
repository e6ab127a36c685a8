/*
 * Applies one server sync response for a diary entry to local storage. The response's diarybook id
 * must resolve, and its attachment file set id must resolve when one is given; otherwise the
 * response is rejected. The resolved ids go into a record built from any stored one, which
 * CorrectUpdatedDataOrNull may veto. A diary holding the same file set is then removed, the record
 * is inserted or updated as Synchronized, and PostProcess runs. Every rejection physically deletes
 * the row keyed by the response id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class DiaryResponseReceptorBase :
        SyncResponseReceptorBase<DiaryResponse, DiaryData>
    {
        protected DiaryResponseReceptorBase(UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        public override DiaryData UpdateBySyncResponse([NotNull] DiaryResponse response)
        {
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                this.Repository.PhysicalDeleteDiary(response.DiaryId);

                return null;
            }

            // The diarybook is mandatory: a failed resolution rejects the whole diary.
            var diarybookIdResult = this.ResolveDiarybookIdOrNull(response);
            if (!diarybookIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, diarybookIdResult.ErrorMessage);
                this.Repository.PhysicalDeleteDiary(response.DiaryId);

                return null;
            }

            // The attachment set is optional. Its result is a success holding null when the
            // response carries none, so only an attachment id that does not resolve rejects the
            // diary.
            var attachmentFileSetIdResult = this.ResolveAttachmentFileSetIdOrNull(response);
            if (!attachmentFileSetIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, attachmentFileSetIdResult.ErrorMessage);
                this.Repository.PhysicalDeleteDiary(response.DiaryId);

                return null;
            }

            // Both resolved ids are handed to GetOriginalDataOrNull so overrides can take them
            // into account.
            var originalData = this.GetOriginalDataOrNull(response, diarybookIdResult.Value, attachmentFileSetIdResult.Value);
            var updateData = (originalData != null
                                 ? originalData.ShallowClone()
                                 : new DiaryData())
                             .ActLet(it =>
                             {
                                 it.DiarybookId = diarybookIdResult.Value;
                                 it.CreatorUserId = response.CreatorUserId;
                                 it.Date = response.Date;
                                 it.Body = response.Body;
                                 it.AttachmentFileSetId = attachmentFileSetIdResult.Value;

                                 it.ClientCreatedAt = response.ClientCreatedAt;
                                 it.ClientUpdatedAt = response.ClientUpdatedAt;
                                 it.ClientDeletedAt = response.ClientDeletedAt;
                             });

            // A null from the hook rejects the diary after the record was built but before
            // anything is written.
            updateData = this.CorrectUpdatedDataOrNull(updateData, response, originalData);
            if (updateData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                this.Repository.PhysicalDeleteDiary(response.DiaryId);

                return null;
            }

            // The check runs only when an attachment set is present; diaries without one never
            // clash. Say diary 4 already holds file set 12 and this response is diary 8 with set
            // 12: diary 4 is physically deleted before the write.
            if (attachmentFileSetIdResult.Value.HasValue)
            {
                // 日記は1つのファイルセットを共有できない。
                // 重複チェック
                var duplicated =
                    this.Repository.GetDiaryDataByAttachmentFileSetIdOrNull(
                        attachmentFileSetIdResult.Value.Value, ignoreDeleted: true);
                if (duplicated != null && duplicated.DiaryId != updateData.DiaryId)
                {
                    this.Repository.PhysicalDeleteDiary(duplicated.DiaryId);
                }
            }

            // The follow-up call runs in both branches and records the response id with state
            // Synchronized.
            if (originalData == null)
            {
                // 新規作成として操作
                this.Repository.Insert(updateData);
                this.Repository.UpdateDiaryServerIdAndSynchronizationState(updateData.DiaryId,
                    response.DiaryId, SynchronizationState.Synchronized);
            }
            else
            {
                // 更新として操作
                this.Repository.Update(updateData);
                this.Repository.UpdateDiaryServerIdAndSynchronizationState(updateData.DiaryId,
                    response.DiaryId, SynchronizationState.Synchronized);
            }

            this.PostProcess(updateData, response, originalData);

            return updateData;
        }

        /// <summary>
        /// The default finds the diary by the response's id only.
        /// </summary>
        [CanBeNull]
        protected virtual DiaryData GetOriginalDataOrNull([NotNull] DiaryResponse response,
            ClientDiarybookId diarybookId, ClientAttachmentFileSetId? attachmentFileSetId)
            => this.Repository.GetDiaryDataOrNull(response.DiaryId, false);

        [NotNull]
        protected virtual OperationResult<ClientDiarybookId> ResolveDiarybookIdOrNull(
            [NotNull] DiaryResponse response)
        {
            var id = OutboundIdResolver.ResolveServerDiarybookIdOrNull(
                response.DiarybookId, this.Repository, nullIfDeleted: true);
            if (!id.HasValue) return OperationResult.Failure<ClientDiarybookId>("ID resolving failed: DiarybookId");

            return OperationResult.Success(id.Value);
        }

        /// <summary>
        /// A null server id short-circuits to a success holding null, without calling the resolver.
        /// </summary>
        [NotNull]
        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull(
            [NotNull] DiaryResponse response)
        {
            if (!response.AttachmentFileSetId.HasValue) return OperationResult.Success<ClientAttachmentFileSetId?>(null);

            var id = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(
                response.AttachmentFileSetId.Value, this.Repository, nullIfDeleted: true);
            if (!id.HasValue) return OperationResult.Failure<ClientAttachmentFileSetId?>("ID resolving failed: AttachmentFileSetId");

            return OperationResult.Success<ClientAttachmentFileSetId?>(id.Value);
        }
    }
}
