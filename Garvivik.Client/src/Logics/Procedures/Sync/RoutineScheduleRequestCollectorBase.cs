/*
 * Builds synchronization requests for locally stored routine schedule records. The collector reads
 * records from the inbound sync repository, either all of them or only those the repository
 * reports as not synchronized. A provider derived from the nested base turns one record into one
 * RoutineScheduleRequest, copying a field only on a full send or when the change set marks it
 * changed. Client-side ids of the linked routine, calendar and attachment file set are translated
 * into server ids through the repository. After sending, a completion handler built from the
 * record's client routine id and update timestamp picks the routine schedule entries out of the
 * server's rejected ids.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    /// <summary>
    /// Binds the generic collector to RoutineScheduleRealmObjectV1 records and
    /// RoutineScheduleRequest; only the two record queries are supplied here.
    /// </summary>
    public abstract class RoutineScheduleRequestCollectorBase : SyncRequestCollectorBase<RoutineScheduleRequest, RoutineScheduleRealmObjectV1>
    {
        protected RoutineScheduleRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }

        /// <summary>
        /// Record source used when every stored routine schedule must be sent, returned exactly as
        /// the repository yields it.
        /// </summary>
        protected override IReadOnlyCollection<RoutineScheduleRealmObjectV1> GetAll() =>
            this.Repository.GetAllRoutineScheduleRealmObjects();

        /// <summary>
        /// Record source limited to schedules the repository reports as not yet synchronized.
        /// </summary>
        protected override IReadOnlyCollection<RoutineScheduleRealmObjectV1> GetNotSynchronized() =>
            this.Repository.GetNotSynchronizedRoutineScheduleRealmObjects();

        /// <summary>
        /// Per-record provider; the sendAll flag passed here is what SetRequestProperties reads as
        /// SendAll.
        /// </summary>
        protected abstract class RoutineScheduleRequestProviderBase
            : SyncRequestProvider<RoutineScheduleRequest, RoutineScheduleRealmObjectV1, RoutineScheduleData>
        {
            protected RoutineScheduleRequestProviderBase(
                [NotNull] RoutineScheduleRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll)
                : base(data, sendAll, repository)
            {
            }

            /// <summary>
            /// A schedule never receives a server id of its own, because the completion handler
            /// identifies it through its routine's server id.
            /// </summary>
            public override bool DemandsNewServerId => false;

            /// <summary>
            /// Throws NotSupportedException if called, since DemandsNewServerId is false.
            /// </summary>
            public override bool AssignServerId(long id) => throw new NotSupportedException();

            /// <summary>
            /// Each block runs when SendAll is true or the change set reports that property
            /// changed, so with SendAll false and only Comment changed the request carries just
            /// Comment and ClientUpdatedAt. The first id that cannot be resolved reports the
            /// failure and returns false, so later properties stay unset.
            /// </summary>
            protected override bool SetRequestProperties(RoutineScheduleRequest request,
                IDataChangeSet< RoutineScheduleData> changeSet)
            {
                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.RoutineId)))
                {
                    // The stored routine id is a client id; the repository returns the matching
                    // server id, or null when it has no mapping.
                    var routineId = this.Repository.ResolveClientRoutineIdOrNull(new ClientRoutineId(this.Data.RoutineId));
                    if (routineId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientRoutineId");
                        return false;
                    }

                    // Unlike the other fields, RoutineId is assigned as a plain value rather than
                    // wrapped in RequestProperty.
                    request.RoutineId = routineId.Value;
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.IsActive)))
                {
                    request.IsActive = new RequestProperty<bool>(this.Data.IsActive);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.CalendarId)))
                {
                    var calendarId = this.Repository.ResolveClientCalendarIdOrNull(new ClientCalendarId(this.Data.CalendarId));
                    if (calendarId == null)
                    {
                        this.OnFailedToCreateRequest("ID resolving failed: ClientCalendarId");
                        return false;
                    }

                    request.CalendarId = new RequestProperty<CalendarId>(calendarId.Value);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Color)))
                {
                    // A null color is sent as an explicit null; otherwise the stored int is
                    // converted by RealmConvert.IntToColor.
                    request.Color = new RequestProperty<Shared.Media.Color?>(this.Data.Color == null ? (Shared.Media.Color?)null : RealmConvert.IntToColor(this.Data.Color.Value));
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Comment)))
                {
                    request.Comment = new RequestProperty<string>(this.Data.Comment);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Location)))
                {
                    request.Location = new RequestProperty<string>(this.Data.Location);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.Attributes)))
                {
                    // The stored integer is cast straight to the enum, so values with no named
                    // member pass through unchanged.
                    request.Attributes = new RequestProperty<RoutineScheduleAttributes>((RoutineScheduleAttributes)this.Data.Attributes);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.AttachmentFileSetId)))
                {
                    // A null attachment set is sent as an explicit null without any lookup; only a
                    // non-null id is resolved, and a failed lookup aborts the request.
                    if (this.Data.AttachmentFileSetId != null)
                    {
                        var attachmentFileSetId = this.Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(this.Data.AttachmentFileSetId.Value));
                        if (attachmentFileSetId == null)
                        {
                            this.OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }

                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(attachmentFileSetId.Value);
                    }
                    else
                    {
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.StampVisibility)))
                {
                    request.StampVisibility = new RequestProperty<bool>(this.Data.StampVisibility);
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientCreatedAt)))
                {
                    // Local DateTimeOffset values are converted by
                    // DateTimeOffsetToJstClientDateTime before they go into the request.
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(this.Data.ClientCreatedAt.DateTimeOffsetToJstClientDateTime());
                }

                if (this.SendAll || changeSet.HasChanged(nameof(this.Data.ClientDeletedAt)))
                {
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(this.Data.ClientDeletedAt == null ? (JstClientDateTime?)null : this.Data.ClientDeletedAt.Value.DateTimeOffsetToJstClientDateTime());
                }

                // Set on every successful call, whatever SendAll or the change set say.
                request.ClientUpdatedAt = this.Data.ClientUpdatedAt.DateTimeOffsetToJstClientDateTime();
                return true;
            }

            /// <summary>
            /// The handler gets the client routine id and the ClientUpdatedAt value captured at the
            /// moment the request is built.
            /// </summary>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler()
                => new RoutineScheduleRequestCompletionHandler(this.Data.RoutineId, this.Data.ClientUpdatedAt);
            
            protected class RoutineScheduleRequestCompletionHandler
                : SyncRequestCompletionHandlerBase<RoutineScheduleRealmObjectV1, RoutineId>
            {
                public RoutineScheduleRequestCompletionHandler(long clientId, DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                }

                /// <summary>
                /// Picks the routine schedule set; a null rejectedIds yields null.
                /// </summary>
                protected override HashSet<RoutineId> SelectRejectedIds(UserDataObjectIdSet rejectedIds) => rejectedIds?.RoutineSchedule;

                /// <summary>
                /// The record is matched by its routine's server id, which stays null until the
                /// routine has one.
                /// </summary>
                protected override RoutineId? SelectServerId(RoutineScheduleRealmObjectV1 data) => data.ServerRoutineId == null ? (RoutineId?)null : new RoutineId(data.ServerRoutineId.Value);
            }
        }
    }
}
