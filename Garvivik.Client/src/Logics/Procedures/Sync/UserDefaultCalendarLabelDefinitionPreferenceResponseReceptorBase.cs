/*
 * Merges one server sync response for a user's default calendar label definition preference into
 * the local store. It validates the response and maps the server calendar label definition id to a
 * client id, then applies the response fields to a copy of the existing row. It removes any other
 * row with the same user, target and definition, then inserts or updates the row and marks it
 * synchronized with its server id. If any step fails, the rejection is reported, the record keyed
 * by the response's preference id is physically deleted, and null is returned.
 */
#nullable enable
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class UserDefaultCalendarLabelDefinitionPreferenceResponseReceptorBase : SyncResponseReceptorBase<UserDefaultCalendarLabelDefinitionPreferenceResponse, UserDefaultCalendarLabelDefinitionPreferenceData>
    {
        protected UserDefaultCalendarLabelDefinitionPreferenceResponseReceptorBase(UserId userId, [NotNull] IOutboundSyncRepositoryImpl repository) : base(userId, repository)
        {
        }

        public override UserDefaultCalendarLabelDefinitionPreferenceData? UpdateBySyncResponse([NotNull] UserDefaultCalendarLabelDefinitionPreferenceResponse response)
        {
            if (!ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                Repository.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(response.UserDefaultCalendarLabelDefinitionPreferenceId);
                return null;
            }
            // A failed mapping ends processing, and its ErrorMessage becomes the rejection reason.
            var calendarLabelDefinitionIdValidateResult = ResolveCalendarLabelDefinitionIdOrNull(response);
            if (!calendarLabelDefinitionIdValidateResult.IsSucceeded)
            {
                OnResponseRejecting(response, calendarLabelDefinitionIdValidateResult.ErrorMessage);
                Repository.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(response.UserDefaultCalendarLabelDefinitionPreferenceId);
                return null;
            }

            var calendarLabelDefinitionId = calendarLabelDefinitionIdValidateResult.Value;

            var data = GetOriginalDataOrNull(response, calendarLabelDefinitionId);
            // The clone keeps data as the unmodified original for CorrectUpdatedDataOrNull and
            // PostProcess. Fields not set below keep previous values or a new object's defaults.
            var sourceData = data?.ShallowClone() ?? new UserDefaultCalendarLabelDefinitionPreferenceData();
            sourceData.UserId = UserId;
            sourceData.DefaultCalendarLabelTarget = response.DefaultCalendarLabelTarget;
            sourceData.CalendarLabelDefinitionId = calendarLabelDefinitionId;
            sourceData.IsActive = response.IsActive;
            sourceData.ClientCreatedAt = response.ClientCreatedAt;
            sourceData.ClientUpdatedAt = response.ClientUpdatedAt;
            sourceData.ClientDeletedAt = response.ClientDeletedAt;
            sourceData = CorrectUpdatedDataOrNull(sourceData, response, data);
            if (sourceData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                Repository.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(response.UserDefaultCalendarLabelDefinitionPreferenceId);
                return null;
            }

            // Another row for the same user, target and definition, under a different preference
            // id, is deleted before the write. For example, if data is null and local row D
            // already matches, D is deleted and sourceData is inserted. If the match is
            // sourceData's own row, nothing is deleted.
            var candidate = Repository.GetUserDefaultCalendarLabelDefinitionPreferenceDataByUserIdAndDefaultCalendarLabelTargetAndCalendarLabelDefinitionIdOrNull(UserId, response.DefaultCalendarLabelTarget, calendarLabelDefinitionId, false);
            if (candidate != null && candidate.UserDefaultCalendarLabelDefinitionPreferenceId != sourceData.UserDefaultCalendarLabelDefinitionPreferenceId)
            {
                Repository.PhysicalDeleteUserDefaultCalendarLabelDefinitionPreference(candidate.UserDefaultCalendarLabelDefinitionPreferenceId);
            }
            if (data == null)
            {
                Repository.Insert(sourceData);
                // The local id read from sourceData after the write is paired with the response's
                // server id, and the Synchronized state is recorded.
                Repository.UpdateUserDefaultCalendarLabelDefinitionPreferenceServerIdAndSynchronizationState(sourceData.UserDefaultCalendarLabelDefinitionPreferenceId, response.UserDefaultCalendarLabelDefinitionPreferenceId, SynchronizationState.Synchronized);
            }
            else
            {
                Repository.Update(sourceData);
                Repository.UpdateUserDefaultCalendarLabelDefinitionPreferenceServerIdAndSynchronizationState(sourceData.UserDefaultCalendarLabelDefinitionPreferenceId, response.UserDefaultCalendarLabelDefinitionPreferenceId, SynchronizationState.Synchronized);
            }

            PostProcess(sourceData, response, data);

            return sourceData;
        }

        /// <summary>
        /// The default lookup uses only the response's preference id. The resolved definition id is
        /// passed so overrides can use it.
        /// </summary>
        protected virtual UserDefaultCalendarLabelDefinitionPreferenceData? GetOriginalDataOrNull([NotNull] UserDefaultCalendarLabelDefinitionPreferenceResponse response, ClientCalendarLabelDefinitionId calendarLabelDefinitionId)
        {
            return Repository.GetUserDefaultCalendarLabelDefinitionPreferenceDataOrNull(response.UserDefaultCalendarLabelDefinitionPreferenceId, false);
        }

        [NotNull]
        protected virtual OperationResult<ClientCalendarLabelDefinitionId> ResolveCalendarLabelDefinitionIdOrNull([NotNull] UserDefaultCalendarLabelDefinitionPreferenceResponse response)
        {
            var clientCalendarLabelDefinitionId = OutboundIdResolver.ResolveServerCalendarLabelDefinitionIdOrNull(response.CalendarLabelDefinitionId, Repository, false);
            if (clientCalendarLabelDefinitionId == null)
            {
                return OperationResult.Failure<ClientCalendarLabelDefinitionId>("ID resolving failed: CalendarLabelDefinitionId");
            }
            return OperationResult.Success(clientCalendarLabelDefinitionId.Value);
        }
    }
}
