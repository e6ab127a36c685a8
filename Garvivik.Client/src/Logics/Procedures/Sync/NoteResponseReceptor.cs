/*
 * Receptor for note responses that makes sure an attachment file set is held by at most the
 * incoming note. If another note already references the same set, that note's link is cleared
 * before the incoming data is used.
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
    public class NoteResponseReceptor : NoteResponseReceptorBase
    {
        public NoteResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Always returns updatedData unchanged. Its only effect is the possible update of a
        /// different note.
        /// </summary>
        protected override NoteData CorrectUpdatedDataOrNull(NoteData updatedData,
            NoteResponse response,
            NoteData originalData)
        {
            var updatedAttachmentFileSetId = updatedData.AttachmentFileSetId;
            // A note without a set, or a set that no local note holds, needs no correction.
            if (updatedAttachmentFileSetId == null)
                return updatedData;

            var updatedNoteData = Repository.GetNoteDataByAttachmentFileSetIdOrNull(updatedAttachmentFileSetId.Value,
                false);
            if (updatedNoteData == null)
                return updatedData;

            // The holder is the same note, so nothing needs to move.
            if (updatedNoteData.NoteId == updatedData.NoteId)
                return updatedData;

            // Example: note A holds set S, and the response gives note B the set S. A's link is
            // set to null and saved, so S stays with B.
            updatedNoteData.AttachmentFileSetId = null;
            Repository.Update(updatedNoteData);

            return updatedData;
        }
    }
}
