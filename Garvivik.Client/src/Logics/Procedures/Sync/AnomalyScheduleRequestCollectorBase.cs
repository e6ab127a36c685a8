/*
 * Builds synchronization requests for anomaly schedule records. The collector reads either every
 * stored schedule or only the unsynchronized ones from the inbound sync repository. The nested
 * provider copies each field of one record into an AnomalyScheduleRequest only when SendAll is set
 * or the change set lists that field. It resolves three client-side references to server ids along
 * the way: the routine, an optional calendar and an optional attachment file set. Any failed
 * resolution ends the method with false, and a completion handler keyed by the routine id is
 * supplied for the request.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Media;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AnomalyScheduleRequestCollectorBase : SyncRequestCollectorBase<AnomalyScheduleRequest, AnomalyScheduleRealmObjectV1>
    {
        protected AnomalyScheduleRequestCollectorBase([NotNull] IInboundSyncRepository repository) : base(repository) { }

        protected override IReadOnlyCollection<AnomalyScheduleRealmObjectV1> GetAll() => Repository.GetAllAnomalyScheduleRealmObjects();

        /// <summary>
        /// Returns only records the repository reports as not yet synchronized, whereas GetAll
        /// above supports full resends.
        /// </summary>
        protected override IReadOnlyCollection<AnomalyScheduleRealmObjectV1> GetNotSynchronized() => Repository.GetNotSynchronizedAnomalyScheduleRealmObjects();

        protected abstract class AnomalyScheduleRequestProviderBase : SyncRequestProvider<AnomalyScheduleRequest, AnomalyScheduleRealmObjectV1, AnomalyScheduleData>
        {
            protected AnomalyScheduleRequestProviderBase(
                [NotNull] AnomalyScheduleRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository) { }

            /// <summary>
            /// Schedules never request a new server id, so AssignServerId throws
            /// NotSupportedException instead of recording one.
            /// </summary>
            public override bool DemandsNewServerId => false;

            public override bool AssignServerId(long id) => throw new System.NotSupportedException();

            protected override bool SetRequestProperties(AnomalyScheduleRequest request, IDataChangeSet<AnomalyScheduleData> changeSet)
            {
                // The order of the blocks matters on failure. If, say, the calendar id cannot be
                // resolved, the routine id and IsActive have already been written to the request
                // when false is returned.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.AnomalyRoutineId)))
                {
                    // The routine reference is required here: it is resolved without a HasValue
                    // check, and an unmapped id aborts the request.
                    var idOrNull = Repository.ResolveClientAnomalyRoutineIdOrNull(new ClientAnomalyRoutineId(Data.AnomalyRoutineId));
                    if(!idOrNull.HasValue)
                    {
                        OnFailedToCreateRequest("ID resolving failed: ClientAnomalyRoutineId");
                        return false;
                    }
                    request.AnomalyRoutineId = idOrNull.Value;
                }
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.IsActive)))
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.CalendarId)))
                {
                    // Calendar is optional. Only a present client id is resolved; an absent one
                    // skips the repository lookup entirely.
                    if(Data.CalendarId.HasValue)
                    {
                        var idOrNull = Repository.ResolveClientCalendarIdOrNull(new ClientCalendarId(Data.CalendarId.Value));
                        if(!idOrNull.HasValue)
                        {
                            // A calendar that is set but cannot be mapped fails the whole request
                            // rather than being sent as null.
                            OnFailedToCreateRequest("ID resolving failed: ClientCalendarId");
                            return false;
                        }
                        request.CalendarId = new RequestProperty<CalendarId?>(idOrNull.Value);
                    }
                    else
                    {
                        // Null is wrapped in a RequestProperty, so a calendar that was removed is
                        // still assigned on the request instead of being left unset.
                        request.CalendarId = new RequestProperty<CalendarId?>(null);
                    }
                }
                // The stored colour is an integer converted by RealmConvert.IntToColor; a stored
                // null becomes a null Color inside the property.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.Color)))
                    request.Color = new RequestProperty<Color?>(Data.Color.HasValue ? RealmConvert.IntToColor(Data.Color.Value) : new Color?());
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.Comment)))
                    request.Comment = new RequestProperty<string>(Data.Comment);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.Location)))
                    request.Location = new RequestProperty<string>(Data.Location);
                // The stored Attributes value is cast straight to the AnomalyScheduleAttributes
                // enum, with no range check in this method.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.Attributes)))
                    request.Attributes = new RequestProperty<AnomalyScheduleAttributes>((AnomalyScheduleAttributes)Data.Attributes);
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.StampVisibility)))
                    request.StampVisibility = new RequestProperty<bool?>(Data.StampVisibility);
                // The attachment set follows the same pattern as the calendar: resolve when
                // present, fail on an unmapped id, and send an explicit null when absent.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.AttachmentFileSetId)))
                {
                    if(Data.AttachmentFileSetId.HasValue)
                    {
                        var idOrNull = Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value));
                        if(!idOrNull.HasValue)
                        {
                            OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(idOrNull.Value);
                    }
                    else
                    {
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.ClientCreatedAt)))
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                // A missing deletion time is sent as an explicitly null property, so clearing the
                // deletion is carried whenever the field changed.
                if(SendAll || changeSet.HasChanged(nameof(AnomalyScheduleData.ClientDeletedAt)))
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt.HasValue ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value) : new JstClientDateTime?());

                // ClientUpdatedAt is assigned unconditionally, outside every SendAll and
                // change-set check.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler receives the routine's client id and the ClientUpdatedAt value read when
            /// the handler is created.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() => new AnomalyScheduleRequestCompletionHandler(Data.AnomalyRoutineId, Data.ClientUpdatedAt);

            protected class AnomalyScheduleRequestCompletionHandler : SyncRequestCompletionHandlerBase<AnomalyScheduleRealmObjectV1, AnomalyRoutineId>
            {
                public AnomalyScheduleRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt) : base(clientId, originalUpdatedAt) { }

                /// <summary>
                /// Picks the schedule entry of the rejected-id set, returning null when the set
                /// itself is null.
                /// </summary>
                protected override HashSet<AnomalyRoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.AnomalySchedule;

                /// <summary>
                /// Wraps the record's stored server routine id, or returns null when none has been
                /// stored.
                /// </summary>
                protected override AnomalyRoutineId? SelectServerId(AnomalyScheduleRealmObjectV1 data) =>
                    data.ServerAnomalyRoutineId.HasValue ? new AnomalyRoutineId(data.ServerAnomalyRoutineId.Value) : new AnomalyRoutineId?();
            }
        }
    }
}
