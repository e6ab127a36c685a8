/*
 * Applies one server sync reply for a calendar to the local store, without resolving any ids.
 * After validation, the reply's fields are copied onto a copy of the stored calendar, or onto a
 * new one. CorrectUpdatedDataOrNull may then adjust or veto the result before the write, the
 * Synchronized marking and PostProcess. A rejection calls OnResponseRejecting, physically deletes
 * the local calendar keyed by the reply's CalendarId, and returns null.
 */
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class CalendarResponseReceptorBase : SyncResponseReceptorBase<CalendarResponse, CalendarData>
    {
        protected CalendarResponseReceptorBase(
            UserId userId,
            IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        /// <summary>
        /// Returns the written calendar, or null if validation or CorrectUpdatedDataOrNull rejects
        /// the reply.
        /// </summary>
        public override CalendarData? UpdateBySyncResponse(CalendarResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteCalendar(response.CalendarId);
                return null;
            }

            var originalData = GetOriginalDataOrNull(response);

            // Working on a copy keeps originalData unchanged for CorrectUpdatedDataOrNull and
            // PostProcess. Fields not assigned below keep their stored values, or defaults for a
            // new calendar.
            var updatedData = originalData?.ShallowClone() ?? new();
            updatedData.Name = response.Name;
            updatedData.DefaultColor = response.DefaultColor;
            updatedData.Attributes = response.Attributes;
            updatedData.ClientCreatedAt = response.ClientCreatedAt;
            updatedData.ClientUpdatedAt = response.ClientUpdatedAt;
            updatedData.ClientDeletedAt = response.ClientDeletedAt;

            updatedData = CorrectUpdatedDataOrNull(updatedData, response, originalData);
            if (updatedData == null)
            {
                OnResponseRejecting(response, $"{nameof(CorrectUpdatedDataOrNull)} return null.");
                Repository.PhysicalDeleteCalendar(response.CalendarId);
                return null;
            }

            // Only a missing row is inserted. The server-id and Synchronized call runs after the
            // write in both branches.
            if (originalData == null)
            {
                Repository.Insert(updatedData);
                Repository.UpdateCalendarServerIdAndSynchronizationState(
                    updatedData.CalendarId,
                    response.CalendarId,
                    SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updatedData);
                Repository.UpdateCalendarServerIdAndSynchronizationState(
                    updatedData.CalendarId,
                    response.CalendarId,
                    SynchronizationState.Synchronized);
            }

            PostProcess(updatedData, response, originalData);
            return updatedData;
        }

        protected virtual CalendarData? GetOriginalDataOrNull(
            CalendarResponse response)
        {
            // Soft-deleted calendars are matched too, so a reply for one updates its row.
            return Repository.GetCalendarDataOrNull(response.CalendarId, ignoreDeleted: false);
        }
    }
}
