/*
 * Applies a server sync response for a note to the local repository. Before it builds the row,
 * UpdateBySyncResponse resolves the response's notebook id and optional attachment-file-set id to
 * client ids through OutboundIdResolver. A failed resolution, a failed validation or a null from
 * CorrectUpdatedDataOrNull each physically delete the note by the response id and return null. An
 * accepted note is built on a shallow clone of the local original. It then evicts any other note
 * holding the same attachment set, is inserted or updated, is stamped Synchronized and is handed
 * to PostProcess.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class NoteResponseReceptorBase : SyncResponseReceptorBase<NoteResponse, NoteData>
    {
        protected NoteResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override NoteData UpdateBySyncResponse([NotNull] NoteResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                Repository.PhysicalDeleteNote(response.NoteId);

                return null;
            }

            // The notebook id must resolve before anything is written. A note whose notebook id
            // resolves to null is deleted rather than saved with a reference the client cannot
            // follow.
            var resolveNotebookIdResult = ResolveNotebookIdOrNull(response);
            if (!resolveNotebookIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolveNotebookIdResult.ErrorMessage);

                Repository.PhysicalDeleteNote(response.NoteId);

                return null;
            }

            // This resolution runs only after the notebook succeeded, so the first failure decides
            // the rejection message.
            var resolveAttachmentFileSetIdResult = ResolveAttachmentFileSetIdOrNull(response);
            if (!resolveAttachmentFileSetIdResult.IsSucceeded)
            {
                OnResponseRejecting(response, resolveAttachmentFileSetIdResult.ErrorMessage);

                Repository.PhysicalDeleteNote(response.NoteId);

                return null;
            }

            // The resolved ids are passed so an override can match on them; the default lookup
            // uses only the response id.
            var original = GetOriginalDataOrNull(response, resolveNotebookIdResult.Value, resolveAttachmentFileSetIdResult.Value);

            var updated = original?.ShallowClone() ?? new NoteData();

            // NotebookId and AttachmentFileSetId take the resolved client ids, not the raw
            // response values. The other fields are copied from the response, overwriting what the
            // clone carried.
            updated.NotebookId         = resolveNotebookIdResult.Value;
            updated.CreatorUserId      = response.CreatorUserId;
            updated.Title              = response.Title;
            updated.TitleFurigana      = response.TitleFurigana;
            updated.Body               = response.Body;
            updated.AttachmentFileSetId = resolveAttachmentFileSetIdResult.Value;
            updated.ModifiedAt         = response.ModifiedAt;
            updated.ClientCreatedAt    = response.ClientCreatedAt;
            updated.ClientUpdatedAt    = response.ClientUpdatedAt;
            updated.ClientDeletedAt    = response.ClientDeletedAt;

            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteNote(response.NoteId);

                return null;
            }

            // 記事に紐づいている添付ファイルセットが存在する場合、別の記事に同じ添付ファイルセットが登録されていないか確認し、既にあれば削除
            if (resolveAttachmentFileSetIdResult.Value != null)
            {
                // This runs only after CorrectUpdatedDataOrNull accepts the note, so a rejected
                // response never deletes another note. For example, if note A holds set 5 and this
                // response gives note B set 5, A is physically deleted; if the match is B itself,
                // nothing is deleted.
                var prevNoteData = Repository.GetNoteDataByAttachmentFileSetIdOrNull(resolveAttachmentFileSetIdResult.Value.Value, false);
                if (prevNoteData != null && prevNoteData.NoteId != updated.NoteId)
                {
                    Repository.PhysicalDeleteNote(prevNoteData.NoteId);
                }
            }

            // The row is written first so that the following call stamps the server id and state
            // on an existing row.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateNoteServerIdAndSynchronizationState(updated.NoteId, response.NoteId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateNoteServerIdAndSynchronizationState(updated.NoteId, response.NoteId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }

        /// <summary>
        /// The resolved ids let an override find the original by them; the default ignores them and
        /// looks the note up by the response id.
        /// </summary>
        protected virtual NoteData GetOriginalDataOrNull([NotNull] NoteResponse response, ClientNotebookId notebookId, ClientAttachmentFileSetId? attachmentFileSetId)
        {
            return Repository.GetNoteDataOrNull(response.NoteId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientNotebookId> ResolveNotebookIdOrNull([NotNull] NoteResponse response)
        {
            // Despite the OrNull name, this method never returns null. A null from the resolver
            // becomes a failed result whose message goes to OnResponseRejecting.
            var notebookIdOpt = OutboundIdResolver.ResolveServerNotebookIdOrNull(response.NotebookId, Repository, false);
            if (notebookIdOpt == null)
            {
                return OperationResult.Failure<ClientNotebookId>("ID resolving failed: NotebookId");
            }

            return OperationResult.Success(notebookIdOpt.Value);
        }

        [NotNull]
        protected virtual OperationResult<ClientAttachmentFileSetId?> ResolveAttachmentFileSetIdOrNull([NotNull] NoteResponse response)
        {
            // A missing attachment set is valid. It succeeds with a null value, so the note is
            // kept, its AttachmentFileSetId is cleared and the eviction step is skipped.
            if (response.AttachmentFileSetId == null)
            {
                return OperationResult.Success<ClientAttachmentFileSetId?>(null);
            }

            var attachmentFileSetIdOpt = OutboundIdResolver.ResolveServerAttachmentFileSetIdOrNull(response.AttachmentFileSetId.Value, Repository, false);
            if (attachmentFileSetIdOpt == null)
            {
                // Only a non-null server id that fails to resolve rejects the note.
                return OperationResult.Failure<ClientAttachmentFileSetId?>("ID resolving failed: AttachmentFileSetId");
            }

            return OperationResult.Success<ClientAttachmentFileSetId?>(attachmentFileSetIdOpt.Value);
        }
    }
}
