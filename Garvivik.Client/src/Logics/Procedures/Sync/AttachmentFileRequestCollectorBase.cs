/*
 * Builds sync requests for attachment file records kept on the client. The collector takes records
 * from the repository, either all of them or only those the repository reports as not
 * synchronized. For each record, the nested provider reports whether a server ID is still missing
 * and stores one once it is issued. It then fills a request with every field, or only the fields
 * the change set lists, turning client-side IDs into server IDs along the way. A completion
 * handler, built per record from its local ID and update time, reads the server's reply for this
 * record type.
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
    public abstract class AttachmentFileRequestCollectorBase : SyncRequestCollectorBase<AttachmentFileRequest, AttachmentFileRealmObjectV1>
    {
        protected AttachmentFileRequestCollectorBase([NotNull] IInboundSyncRepository repository)
            : base(repository)
        {
        }


        /// <summary>
        /// Returns every stored attachment file record; GetNotSynchronized below gives only those
        /// the repository marks as not yet synchronized.
        /// </summary>
        override protected IReadOnlyCollection<AttachmentFileRealmObjectV1> GetAll() =>
            Repository.GetAllAttachmentFileRealmObjects();

        override protected IReadOnlyCollection<AttachmentFileRealmObjectV1> GetNotSynchronized() =>
            Repository.GetNotSynchronizedAttachmentFileRealmObjects();


        /// <summary>
        /// Wraps one attachment file record (Data). When SendAll is set, SetRequestProperties
        /// copies every field, not only the changed ones.
        /// </summary>
        protected abstract class AttachmentFileRequestProviderBase : SyncRequestProvider<AttachmentFileRequest, AttachmentFileRealmObjectV1, AttachmentFileData>
        {
            protected AttachmentFileRequestProviderBase([NotNull] AttachmentFileRealmObjectV1 data, [NotNull] IInboundSyncRepository repository, bool sendAll)
                : base(data, sendAll, repository)
            {
                // NOP
            }


            /// <summary>
            /// True while the record has no server ID; SetRequestProperties needs AssignServerId to
            /// have filled it first.
            /// </summary>
            override public bool DemandsNewServerId =>
                Data.ServerAttachmentFileId == null;

            /// <summary>
            /// Writes the server-issued ID onto the record and always reports success.
            /// </summary>
            override public bool AssignServerId(long id) {
                Data.ServerAttachmentFileId = id;
                return true;
            }

            override protected bool SetRequestProperties(AttachmentFileRequest request, IDataChangeSet<AttachmentFileData> changeSet) {
                // The null-forgiving operator only silences the compiler: if no server ID was
                // assigned yet, .Value throws InvalidOperationException.
                request.AttachmentFileId = new AttachmentFileId(Data.ServerAttachmentFileId!.Value);

                // Each field is sent when SendAll is set or the change set lists the property by
                // its nameof name; unchanged fields are left unassigned on the request.
                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.AttachmentFileSetId))) {
                    if (Data.AttachmentFileSetId.HasValue) {
                        // The record holds the client-side set ID but the request needs the
                        // server's, so the repository maps one to the other and yields null when
                        // the set has no server ID yet.
                        var attachmentFileSetId = Repository.ResolveClientAttachmentFileSetIdOrNull(new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value));
                        if (attachmentFileSetId == null) {
                            // Reports the failure and returns false, leaving the fields set so far
                            // on the request and skipping the rest.
                            OnFailedToCreateRequest($"ID resolving failed: {nameof(ClientAttachmentFileSetId)}");
                            return false;
                        }

                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(attachmentFileSetId.Value);
                    }
                    else {
                        // A record with no set sends an explicit null value, which is not the same
                        // as leaving the property unassigned, as happens for an unchanged field.
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.UploaderUserId))) {
                    request.UploaderUserId = new RequestProperty<UserId>(new UserId(Data.UploaderUserId));
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.Name))) {
                    request.Name = new RequestProperty<string>(Data.Name);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.ImageWidth))) {
                    request.ImageWidth = new RequestProperty<int?>(Data.ImageWidth);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.ImageHeight))) {
                    request.ImageHeight = new RequestProperty<int?>(Data.ImageHeight);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.Position))) {
                    request.Position = new RequestProperty<int?>(Data.Position);
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.ClientAttachedAt))) {
                    request.ClientAttachedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientAttachedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt));
                }

                if (SendAll || changeSet.HasChanged(nameof(AttachmentFileData.ClientDeletedAt))) {
                    // A null deletion time becomes a null request value; otherwise the time is
                    // converted like the other timestamps.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(Data.ClientDeletedAt == null ? (JstClientDateTime?)null : RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value));
                }

                // Set on every request, whatever SendAll or the change set say.
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientUpdatedAt);
                return true;
            }

            /// <summary>
            /// The local ID and ClientUpdatedAt are value types, so the handler keeps their current
            /// values even if Data changes later.
            /// </summary>
            override protected IInboundSyncCompletionHandler CreateCompletionHandler() =>
                new AttachmentFileRequestCompletionHandler(Data.AttachmentFileId, Data.ClientUpdatedAt);


            /// <summary>
            /// Maps the server's reply back to attachment files: it picks this type's rejected IDs
            /// from the shared set and reads a record's server ID as a typed ID.
            /// </summary>
            protected class AttachmentFileRequestCompletionHandler : SyncRequestCompletionHandlerBase<AttachmentFileRealmObjectV1, AttachmentFileId>
            {
                public AttachmentFileRequestCompletionHandler(long clientId, System.DateTimeOffset originalUpdatedAt)
                    : base(clientId, originalUpdatedAt)
                {
                    // NOP
                }


                /// <summary>
                /// The null-conditional operator returns null when rejectedIds itself is null.
                /// </summary>
                override protected System.Collections.Generic.HashSet<AttachmentFileId>? SelectRejectedIds(UserDataObjectIdSet rejectedIds) =>
                    rejectedIds?.AttachmentFile;

                /// <summary>
                /// Null while the record has no server ID, otherwise the raw long wrapped in
                /// AttachmentFileId.
                /// </summary>
                override protected AttachmentFileId? SelectServerId(AttachmentFileRealmObjectV1 data) =>
                    data.ServerAttachmentFileId == null ? (AttachmentFileId?)null : new AttachmentFileId(data.ServerAttachmentFileId.Value);
            }
        }
    }
}
