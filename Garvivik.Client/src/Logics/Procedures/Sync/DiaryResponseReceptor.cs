/*
 * Receptor for diary responses that adjusts incoming diary data before the base class applies it.
 * It keeps an attachment file set linked to only one diary, and it drops a locally new diary whose
 * date is already taken in its diarybook.
 */
using Garvivik.Client.Logics.Procedures;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using Nito.AsyncEx.Synchronous;
using JetBrains.Annotations;
using Realms;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public class DiaryResponseReceptor : DiaryResponseReceptorBase
    {
        public DiaryResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the data unchanged, or null when the second check rejects it. The first step can
        /// write to another diary as a side effect.
        /// </summary>
        protected override DiaryData CorrectUpdatedDataOrNull(DiaryData updatedData,
            DiaryResponse response,
            DiaryData originalData)
        {
            // Example: diary A holds set S, and the response links diary B to S. A's
            // AttachmentFileSetId is cleared and saved, so S ends up linked to B alone.
            if (updatedData.AttachmentFileSetId != null)
            {
                var data = Repository.GetDiaryDataByAttachmentFileSetIdOrNull(
                    updatedData.AttachmentFileSetId.Value,
                    false);
                // A holder with the same DiaryId is the diary being updated, so it is left alone.
                if (data != null && data.DiaryId != updatedData.DiaryId)
                {
                    data.AttachmentFileSetId = null;
                    Repository.Update(data);
                }
            }

            // This check applies only when there is no local original. A deleted entry skips the
            // date lookup. The detach above has already been saved even when null is returned.
            if (originalData == null)
            {
                if (!updatedData.ClientDeletedAt.HasValue &&
                    Repository.GetDiaryDataByDateAndDiarybookId(updatedData.Date, updatedData.DiarybookId) != null)
                {
                    return null;
                }
            }

            return updatedData;
        }
    }
}
