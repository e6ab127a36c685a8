/*
 * Applies one server sync reply for a calendar set to the local store. After validation, the reply
 * is copied onto a copy of the stored set, or onto a new one, and owner and timestamps are set.
 * CorrectUpdatedDataOrNull may then adjust or veto the result before the write, the Synchronized
 * marking and PostProcess. A rejection calls OnResponseRejecting, physically deletes the local set
 * keyed by the reply's CalendarSetId, and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class CalendarSetResponseReceptorBase : SyncResponseReceptorBase<CalendarSetResponse, CalendarSetData>
    {
        protected CalendarSetResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written set, or null on rejection. No ids are resolved, so validation and
        /// CorrectUpdatedDataOrNull are the only ways a reply can be rejected.
        /// </summary>
        public override CalendarSetData? UpdateBySyncResponse(CalendarSetResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteCalendarSet(response.CalendarSetId);
                return null;
            }

            // The set is looked up by the reply's CalendarSetId, and soft-deleted rows are
            // matched too.
            var originalData = GetOriginalDataOrNull(response);

            var updatedData = originalData?.ShallowClone() ?? new();
            // The owner comes from the UserId passed to the constructor, not from the reply. Every
            // set written by this receptor belongs to that user.
            updatedData.UserId = UserId;
            updatedData.Name = response.Name;
            updatedData.Attributes = response.Attributes;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            // If this returns null, the local set is deleted just as it is after a failed
            // validation.
            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteCalendarSet(response.CalendarSetId);
                return null;
            }

            // Only a missing row is inserted. In both branches the write comes before the call
            // that pairs ids and sets Synchronized.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateCalendarSetServerIdAndSynchronizationState(
                    updatedData.CalendarSetId,
                    response.CalendarSetId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateCalendarSetServerIdAndSynchronizationState(
                    updatedData.CalendarSetId,
                    response.CalendarSetId,
                    SynchronizationState.Synchronized);
            }

            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual CalendarSetData? GetOriginalDataOrNull(
            CalendarSetResponse response)
        {
            return Repository.GetCalendarSetDataOrNull(response.CalendarSetId, ignoreDeleted: false);
        }
    }
}
