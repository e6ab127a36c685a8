/*
 * Supplies the note-specific parts of a sync request collector, reading note Realm objects from an
 * IInboundSyncRepository, either all or only those not yet synchronized. A nested provider reports
 * whether a note still needs a server id, stores one through AssignServerId, and then fills a
 * NoteRequest. The notebook id and attachment-set id must be translated from client ids to server
 * ids through the repository, and either lookup failing aborts the request. The nested completion
 * handler captures the note's client id and ClientUpdatedAt and maps results to NoteId.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Garvivik.Client.Repositories;
using Garvivik.Client.Repositories.Defaults;
using Garvivik.Shared;
using Garvivik.Shared.Collections.Generic;
using Garvivik.Shared.Requests.Synchronization;

namespace Garvivik.Client.Logics.Procedures.Sync {
    /// <summary>
    /// ノートの SyncRequest を、DB から収集します。
    /// </summary>
    public abstract class NoteRequestCollectorBase :
        SyncRequestCollectorBase<NoteRequest, NoteRealmObjectV1> {
        protected NoteRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository) {
        }

        /// <summary>
        /// Both fetch methods return the repository's collection without filtering of their own.
        /// </summary>
        protected override IReadOnlyCollection<NoteRealmObjectV1> GetAll() {
            return Repository.GetAllNoteRealmObjects();
        }

        protected override IReadOnlyCollection<NoteRealmObjectV1> GetNotSynchronized() {
            return Repository.GetNotSynchronizedNoteRealmObjects();
        }

        /// <summary>
        /// <see cref="NoteRequest">SyncRequest (NoteRequest)</see> を作成するプロバイダの基底クラス。
        /// </summary>
        protected abstract class NoteRequestProviderBase :
            SyncRequestProvider<NoteRequest, NoteRealmObjectV1, NoteData> {
            protected NoteRequestProviderBase(
                [NotNull] NoteRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository) {
            }

            /// <summary>
            /// True only while ServerNoteId is null. SetRequestProperties depends on that id being
            /// present.
            /// </summary>
            public override bool DemandsNewServerId => Data.ServerNoteId == null;

            /// <summary>
            /// Sets ServerNoteId on the Realm object, replacing any earlier value, and always
            /// reports success.
            /// </summary>
            public override bool AssignServerId(long id) {
                Data.ServerNoteId = id;
                return true;
            }

            /// <summary>
            /// Unless SendAll is true, only properties marked changed in the change set are
            /// written, while ClientUpdatedAt is always written. Example: SendAll false with Title
            /// and ModifiedAt changed gives NoteId, Title, ModifiedAt and ClientUpdatedAt. Returns
            /// false when an id lookup fails, after any earlier properties were already set.
            /// </summary>
            protected override bool SetRequestProperties(
                NoteRequest request, IDataChangeSet<NoteData> changeSet
            ) {
                // Nullable .Value throws InvalidOperationException when ServerNoteId is still
                // null.
                request.NoteId = new NoteId(Data.ServerNoteId.Value);

                // NotebookId
                if (SendAll || changeSet.HasChanged(nameof(Data.NotebookId))) {
                    // Data.NotebookId is a client-side id; the request needs the server one, so
                    // the repository resolves it.
                    var serverNotebookId = Repository.ResolveClientNotebookIdOrNull(
                        new ClientNotebookId(Data.NotebookId)
                    );
                    if (serverNotebookId == null) {
                        // Aborting here leaves every later property on the request unset,
                        // ClientUpdatedAt included.
                        OnFailedToCreateRequest("ID resolving failed: ClientNotebookId");
                        return false;
                    }
                    request.NotebookId = new RequestProperty<NotebookId>(serverNotebookId.Value);
                }

                // CreatorUserId
                if (SendAll || changeSet.HasChanged(nameof(Data.CreatorUserId))) {
                    request.CreatorUserId = new RequestProperty<UserId>(new UserId(Data.CreatorUserId));
                }

                // Title
                if (SendAll || changeSet.HasChanged(nameof(Data.Title))) {
                    // Title and Body are copied as plain strings with no conversion.
                    request.Title = new RequestProperty<string>(Data.Title);
                }

                // Body
                if (SendAll || changeSet.HasChanged(nameof(Data.Body))) {
                    request.Body = new RequestProperty<string>(Data.Body);
                }

                // AttachmentFileSetId
                if (SendAll || changeSet.HasChanged(nameof(Data.AttachmentFileSetId))) {
                    // With no local attachment set, an explicit null value is sent instead of
                    // leaving the property unassigned, as happens when it is unchanged.
                    if (Data.AttachmentFileSetId.HasValue) {
                        var serverAttachmentFileSetId =
                            Repository.ResolveClientAttachmentFileSetIdOrNull(
                                new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value)
                            );
                        // A client attachment-set id with no server mapping aborts the request
                        // just as a failed notebook lookup does.
                        if (serverAttachmentFileSetId == null) {
                            OnFailedToCreateRequest("ID resolving failed: ClientAttachmentFileSetId");
                            return false;
                        }
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(
                            serverAttachmentFileSetId.Value
                        );
                    } else {
                        request.AttachmentFileSetId = new RequestProperty<AttachmentFileSetId?>(null);
                    }
                }

                // ModifiedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ModifiedAt))) {
                    // ModifiedAt is converted with the same JstClientDateTime conversion as
                    // ClientCreatedAt.
                    request.ModifiedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ModifiedAt)
                    );
                }

                // SynchronizationRequestBase
                // ClientCreatedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt)
                    );
                }

                // ClientDeletedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) {
                    // A null deletion time becomes an explicit null value; a set one is converted.
                    request.ClientDeletedAt = new RequestProperty<JstClientDateTime?>(
                        Data.ClientDeletedAt != null
                            ? RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientDeletedAt.Value)
                            : (JstClientDateTime?) null
                    );
                }

                // ClientUpdatedAt
                request.ClientUpdatedAt = RealmConvert.DateTimeOffsetToJstClientDateTime(
                    Data.ClientUpdatedAt
                );

                // Reached only when both id lookups, where needed, succeeded.
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() {
                // Both values are copied as value types, so the handler holds them as they are at
                // this call.
                return new NoteRequestCompletionHandler(
                    Data.NoteId, Data.ClientUpdatedAt
                );
            }

            /// <summary>
            /// SyncResult を処理するインナークラス。
            /// </summary>
            protected class NoteRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<NoteRealmObjectV1, NoteId> {
                public NoteRequestCompletionHandler(
                    long clientId, DateTimeOffset originalUpdatedAt
                ) : base(
                    clientId, originalUpdatedAt
                ) {}

                protected override HashSet<NoteId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) {
                    // A null rejected-id set yields null rather than an exception.
                    return rejectedIds?.Note;
                }

                protected override NoteId? SelectServerId(NoteRealmObjectV1 data) {
                    // A missing ServerNoteId maps to a null NoteId; otherwise the long is wrapped.
                    return data.ServerNoteId != null
                        ? new NoteId(data.ServerNoteId.Value)
                        : (NoteId?) null;
                }
            }
        }
    }
}
