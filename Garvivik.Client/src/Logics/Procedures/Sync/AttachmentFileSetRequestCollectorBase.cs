/*
 * Builds sync requests for attachment file set records. The collector fetches either all stored
 * sets or only the ones not yet synchronized. For each record, a nested provider tracks and
 * assigns the server ID and copies every field, or only the changed ones, into the request. A
 * completion handler, keyed by the local ID and update time, maps the server's reply back to this
 * record type. No field refers to another record, so building a request never fails here.
 */
using System.Collections.Generic;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;
using JetBrains.Annotations;

namespace Garvivik.Client.Logics.Procedures.Sync
{
    public abstract class AttachmentFileSetRequestCollectorBase : SyncRequestCollectorBase<AttachmentFileSetRequest, AttachmentFileSetRealmObjectV1>
    {
        protected AttachmentFileSetRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }


        override protected IReadOnlyCollection<AttachmentFileSetRealmObjectV1> GetAll() =>
            Repository.GetAllAttachmentFileSetRealmObjects();

        override protected IReadOnlyCollection<AttachmentFileSetRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedAttachmentFileSetRealmObjects();


        /// <summary>
        /// Wraps one attachment file set record; SendAll forces every field into the request
        /// whatever the change set holds.
        /// </summary>
        protected abstract class AttachmentFileSetRequestProviderBase : SyncRequestProvider<AttachmentFileSetRequest, AttachmentFileSetRealmObjectV1, AttachmentFileSetData>
        {
            protected AttachmentFileSetRequestProviderBase([NotNull] AttachmentFileSetRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
                // NOP
            }


            /// <summary>
            /// True until AssignServerId stores the server-issued ID on the record.
            /// </summary>
            override public bool DemandsNewServerId =>
                Data.ServerAttachmentFileSetId == null;

            override public bool AssignServerId(long id) {
                Data.ServerAttachmentFileSetId = id;
                return true;
            }

            override protected bool SetRequestProperties(AttachmentFileSetRequest request, IDataChangeSet<AttachmentFileSetData> changeSet) {
                // Requires a server ID already assigned; if it is still null, .Value throws
                // InvalidOperationException.
                request.AttachmentFileSetId = new AttachmentFileSetId(Data.ServerAttachmentFileSetId!.Value);

                // Fields are included when SendAll is set or the change set names the property;
                // the rest stay unassigned.
                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileSetData.TargetType))) {
                    // The stored numeric value is cast to the enum; a C# enum cast does not check
                    // that the number is a defined member.
                    request.TargetType = new RequestProperty<AttachmentTargetType>((AttachmentTargetType)Data.TargetType);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileSetData.IsActive))) {
                    request.IsActive = new RequestProperty<bool>(Data.IsActive);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileSetData.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileSetData.ClientDeletedAt))) {
                    // A missing deletion time is sent as an explicit null; otherwise it is
                    // converted like the other timestamps.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt == null ? (JstClientDateTime?)null : RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value));
                }

                // Always sent, even when no other field changed, and the method has no failing
                // path, so it returns true.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The handler gets copies of the local ID and update time as they are when the request
            /// is built.
            /// </summary>
            override protected IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new AttachmentFileSetRequestCompletionHandler(Data.AttachmentFileSetId, Data.ClientUpdatedAt);


            protected class AttachmentFileSetRequestCompletionHandler : SyncRequestCompletionHandlerBase<AttachmentFileSetRealmObjectV1, AttachmentFileSetId>
            {
                public AttachmentFileSetRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                    // NOP
                }


                /// <summary>
                /// Selects only the attachment file set IDs the server rejected; this is null when
                /// rejectedIds is null.
                /// </summary>
                override protected System.Collections.Generic.HashSet<AttachmentFileSetId>? SelectRejectedIds(UserDataObjectIdSet rejectedIds) =>
                    rejectedIds?.AttachmentFileSet;

                /// <summary>
                /// Turns the record's nullable server ID into a typed ID, or null if none has been
                /// assigned yet.
                /// </summary>
                override protected AttachmentFileSetId? SelectServerId(AttachmentFileSetRealmObjectV1 data) =>
                    data.ServerAttachmentFileSetId == null ? (AttachmentFileSetId?)null : new AttachmentFileSetId(data.ServerAttachmentFileSetId.Value);
            }
        }
    }
}
