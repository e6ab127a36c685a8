/*
 * Applies a server sync response for a routine to the local repository. No ids of other records
 * are resolved, so the outcome depends only on this response and the local original. The response
 * is validated, and its fields, including the repeat settings, are copied onto a shallow clone of
 * the original or a new object. CorrectUpdatedDataOrNull may then adjust or veto the result. An
 * accepted routine is inserted or updated, stamped Synchronized and passed to PostProcess; a
 * rejected one is deleted by the response id and null is returned.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class RoutineResponseReceptorBase : SyncResponseReceptorBase<RoutineResponse, RoutineData>
    {
        protected RoutineResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository) { }

        public override RoutineData UpdateBySyncResponse([NotNull] RoutineResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");

                // Rejection removes the local routine so no copy remains that disagrees with the
                // server.
                Repository.PhysicalDeleteRoutine(response.RoutineId);

                return null;
            }

            var original = GetOriginalDataOrNull(response);

            // The clone keeps original unchanged for CorrectUpdatedDataOrNull and PostProcess.
            // RoutineId is not assigned, so it keeps the local value.
            var updated = original?.ShallowClone() ?? new RoutineData();

            // Every field below, including the repeat rule and its end condition, is copied from
            // the response as is. This method does not check RepeatType, FinishType, RepeatCount
            // and RepeatEndsOn against each other.
            updated.CreatorUserId     = response.CreatorUserId;
            updated.RoutineType       = response.RoutineType;
            updated.Title             = response.Title;
            updated.StartTime         = response.StartTime;
            updated.EndTime           = response.EndTime;
            updated.IsAllDay          = response.IsAllDay;
            updated.TimeZone          = response.TimeZone;
            updated.Attributes        = response.Attributes;
            updated.Interval          = response.Interval;
            updated.RepeatType        = response.RepeatType;
            updated.RepeatParameter1  = response.RepeatParameter1;
            updated.RepeatParameter2  = response.RepeatParameter2;
            updated.RepeatStartsOn    = response.RepeatStartsOn;
            updated.FinishType        = response.FinishType;
            updated.RepeatCount       = response.RepeatCount;
            updated.RepeatEndsOn      = response.RepeatEndsOn;
            updated.ClientCreatedAt   = response.ClientCreatedAt;
            updated.ClientUpdatedAt   = response.ClientUpdatedAt;
            updated.ClientDeletedAt   = response.ClientDeletedAt;
            
            updated = CorrectUpdatedDataOrNull(updated, response, original);
            if (updated == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");

                Repository.PhysicalDeleteRoutine(response.RoutineId);

                return null;
            }

            // Whichever write runs, the server id and Synchronized state are stamped only after
            // it.
            if (original == null)
            {
                Repository.Insert(updated);
                Repository.UpdateRoutineServerIdAndSynchronizationState(updated.RoutineId, response.RoutineId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(updated);
                Repository.UpdateRoutineServerIdAndSynchronizationState(updated.RoutineId, response.RoutineId, SynchronizationState.Synchronized);
            }

            PostProcess(updated, response, original);

            return updated;
        }
        
        /// <summary>
        /// This is virtual so subclasses can find the local routine another way; the default
        /// searches by the response's routine id.
        /// </summary>
        protected virtual RoutineData GetOriginalDataOrNull([NotNull] RoutineResponse response)
        {
            return Repository.GetRoutineDataOrNull(response.RoutineId, false);
        }
    }
}
