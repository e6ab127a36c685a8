/*
 * Receptor for routine schedule responses that moves an attachment file set away from a schedule
 * of another routine when the incoming schedule claims it. The incoming data itself is never
 * altered.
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
    public class RoutineScheduleResponseReceptor : RoutineScheduleResponseReceptorBase
    {
        public RoutineScheduleResponseReceptor(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Always returns updatedData unchanged. The only effect is a possible update to another
        /// stored schedule.
        /// </summary>
        protected override RoutineScheduleData CorrectUpdatedDataOrNull(RoutineScheduleData updatedData,
            RoutineScheduleResponse response,
            RoutineScheduleData originalData)
        {
            var updatedAttachmentFileSetId = updatedData.AttachmentFileSetId;
            // With no set on the incoming data, or no local schedule holding the set, there is
            // nothing to correct.
            if (updatedAttachmentFileSetId == null)
                return updatedData;

            var updatedRoutineScheduleData =
                Repository.GetRoutineScheduleDataByAttachmentFileSetIdOrNull(updatedAttachmentFileSetId.Value, false);
            if (updatedRoutineScheduleData == null)
                return updatedData;

            // The comparison uses RoutineId, not a schedule ID, so a holder belonging to the same
            // routine keeps its link.
            if (updatedRoutineScheduleData.RoutineId == updatedData.RoutineId)
                return updatedData;

            // Example: a schedule of routine R1 holds set S, and the response gives S to a
            // schedule of routine R2. R1's schedule loses S and is saved.
            updatedRoutineScheduleData.AttachmentFileSetId = null;
            Repository.Update(updatedRoutineScheduleData);

            return updatedData;
        }
    }
}
