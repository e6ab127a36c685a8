/*
 * Applies one server sync response for an external calendar to local storage. It validates the
 * response and starts from any stored record. It sets the owner from the receptor's UserId and the
 * calendar type, token and client timestamps from the response. After CorrectUpdatedDataOrNull
 * accepts the result, the calendar is inserted or updated, marked Synchronized and passed to
 * PostProcess. A rejection physically deletes the row keyed by the response id and returns null.
 */
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Shared;
using Garvivik.Shared.Responses.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class ExternalCalendarResponseReceptorBase :
        SyncResponseReceptorBase<ExternalCalendarResponse, ExternalCalendarData>
    {
        protected ExternalCalendarResponseReceptorBase(UserId userId,
            [NotNull] IOutboundSyncRepositoryImpl repository)
            : base(userId, repository)
        {
        }

        public override ExternalCalendarData UpdateBySyncResponse([NotNull] ExternalCalendarResponse response)
        {
            if (!this.ValidateSyncResponse(response))
            {
                OnResponseRejecting(response, "Validation failed.");
                this.Repository.PhysicalDeleteExternalCalendar(response.ExternalCalendarId);

                return null;
            }

            var originalData = this.GetOriginalDataOrNull(response);
            var updateData = (originalData != null
                                 ? originalData.ShallowClone()
                                 : new ExternalCalendarData())
                             .ActLet(it =>
                             {
                                 // The owner is always this receptor's user rather than a value
                                 // taken from the response.
                                 it.UserId = this.UserId;
                                 it.CalendarType = response.CalendarType;
                                 it.Token = response.Token;

                                 it.ClientCreatedAt = response.ClientCreatedAt;
                                 it.ClientUpdatedAt = response.ClientUpdatedAt;
                                 it.ClientDeletedAt = response.ClientDeletedAt;
                             });

            // Null from the hook is a veto, handled like a validation failure.
            updateData = this.CorrectUpdatedDataOrNull(updateData, response, originalData);
            if (updateData == null)
            {
                OnResponseRejecting(response, "CorrectUpdatedDataOrNull return null.");
                this.Repository.PhysicalDeleteExternalCalendar(response.ExternalCalendarId);

                return null;
            }

            // There is no duplicate check here, so the only choice is insert for a new calendar or
            // update for a stored one.
            if (originalData == null)
            {
                // 新規作成として操作
                this.Repository.Insert(updateData);
                this.Repository.UpdateExternalCalendarServerIdAndSynchronizationState(updateData.ExternalCalendarId,
                    response.ExternalCalendarId, SynchronizationState.Synchronized);
            }
            else
            {
                // 更新として操作
                this.Repository.Update(updateData);
                this.Repository.UpdateExternalCalendarServerIdAndSynchronizationState(updateData.ExternalCalendarId,
                    response.ExternalCalendarId, SynchronizationState.Synchronized);
            }

            this.PostProcess(updateData, response, originalData);

            return updateData;
        }

        /// <summary>
        /// The default finds the calendar by the response's id only.
        /// </summary>
        [CanBeNull]
        protected virtual ExternalCalendarData GetOriginalDataOrNull([NotNull] ExternalCalendarResponse response)
            => this.Repository.GetExternalCalendarDataOrNull(response.ExternalCalendarId, false);
    }
}
