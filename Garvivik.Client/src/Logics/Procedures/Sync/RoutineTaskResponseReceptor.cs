/*
 * Receptor for routine task responses that keeps an attachment file set from staying on a task of
 * another routine when the incoming task holds it. The incoming data is returned as received.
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
    public class RoutineTaskResponseReceptor : RoutineTaskResponseReceptorBase
    {
        public RoutineTaskResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// The result is always updatedData. The possible side effect is an update to a different
        /// stored task.
        /// </summary>
        protected override RoutineTaskData CorrectUpdatedDataOrNull(RoutineTaskData updatedData,
            RoutineTaskResponse response, RoutineTaskData originalData)
        {
            var updatedAttachmentFileSetId = updatedData.AttachmentFileSetId;
            // Without a set on the incoming task, or without a local holder of it, no work is
            // done.
            if (updatedAttachmentFileSetId == null)
                return updatedData;

            var updatedRoutineTaskData =
                Repository.GetRoutineTaskDataByAttachmentFileSetIdOrNull(updatedAttachmentFileSetId.Value, false);
            if (updatedRoutineTaskData == null)
                return updatedData;

            // Holders are matched by RoutineId, so a task of the same routine is left untouched
            // even if it is a different task.
            if (updatedRoutineTaskData.RoutineId == updatedData.RoutineId)
                return updatedData;

            // Example: a task of routine R1 holds set S, and the response gives S to a task of
            // routine R2. The R1 task's link is cleared and saved.
            updatedRoutineTaskData.AttachmentFileSetId = null;
            Repository.Update(updatedRoutineTaskData);

            return updatedData;
        }
    }
}
