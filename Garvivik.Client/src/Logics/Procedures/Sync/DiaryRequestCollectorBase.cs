/*
 * Supplies the diary-specific parts of a sync request collector. It reads diary Realm objects from
 * an IInboundSyncRepository, either all of them or only those the repository reports as not
 * synchronized. A nested provider turns one such object into a DiaryRequest. It first reports
 * whether the object still lacks a server diary id and stores one through AssignServerId, then
 * fills the request, translating the client-side diarybook and attachment-set ids into server ids
 * through the repository. A nested completion handler is built from the object's client id and
 * current ClientUpdatedAt, and maps rejected-id sets and server ids to the DiaryId type.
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
    /// 日記の SyncRequest を、DB から収集します。
    /// </summary>
    public abstract class DiaryRequestCollectorBase :
        SyncRequestCollectorBase<DiaryRequest, DiaryRealmObjectV1> {
        protected DiaryRequestCollectorBase(
            [NotNull] IInboundSyncRepository repository
        ) : base(repository) {
        }

        /// <summary>
        /// Both fetch methods return the repository's collection as is, so any filtering or
        /// ordering comes from the repository.
        /// </summary>
        protected override IReadOnlyCollection<DiaryRealmObjectV1> GetAll() {
            return Repository.GetAllDiaryRealmObjects();
        }

        protected override IReadOnlyCollection<DiaryRealmObjectV1> GetNotSynchronized() {
            return Repository.GetNotSynchronizedDiaryRealmObjects();
        }

        /// <summary>
        /// <see cref="DiaryRequest">SyncRequest (DiaryRequest)</see> を作成するプロバイダの基底クラス。
        /// </summary>
        protected abstract class DiaryRequestProviderBase :
            SyncRequestProvider<DiaryRequest, DiaryRealmObjectV1, DiaryData> {
            protected DiaryRequestProviderBase(
                [NotNull] DiaryRealmObjectV1 data,
                [NotNull] IInboundSyncRepository repository,
                bool sendAll
            ) : base(data, sendAll, repository) {
            }

            /// <summary>
            /// True exactly when ServerDiaryId is null. SetRequestProperties reads
            /// ServerDiaryId.Value, so the server id must be in place before the request is filled.
            /// </summary>
            public override bool DemandsNewServerId => Data.ServerDiaryId == null;

            /// <summary>
            /// Writes the id straight onto the Realm object and always reports success; an existing
            /// ServerDiaryId is overwritten without a check.
            /// </summary>
            public override bool AssignServerId(long id) {
                Data.ServerDiaryId = id;
                return true;
            }

            /// <summary>
            /// With SendAll false, only properties the change set marks as changed are written,
            /// while ClientUpdatedAt is written in every case. Example: SendAll false and only Body
            /// changed gives a request carrying DiaryId, Body and ClientUpdatedAt. Returns false
            /// when an id cannot be resolved, possibly after earlier properties were already set on
            /// the request.
            /// </summary>
            protected override bool SetRequestProperties(
                DiaryRequest request, IDataChangeSet<DiaryData> changeSet
            ) {
                // Nullable .Value throws InvalidOperationException if ServerDiaryId is still null.
                request.DiaryId = new DiaryId(Data.ServerDiaryId.Value);

                // DiarybookId
                if (SendAll || changeSet.HasChanged(nameof(Data.DiarybookId))) {
                    // Data.DiarybookId holds a client-side id, while the request needs the server
                    // one, so it is looked up through the repository.
                    var serverDiarybookId = Repository.ResolveClientDiarybookIdOrNull(
                        new ClientDiarybookId(Data.DiarybookId)
                    );
                    if (serverDiarybookId == null) {
                        // Returning here leaves every later property unset, including
                        // ClientUpdatedAt.
                        OnFailedToCreateRequest("ID resolving failed: ClientDiarybookId");
                        return false;
                    }
                    request.DiarybookId = new RequestProperty<DiarybookId>(serverDiarybookId.Value);
                }

                // CreatorUserId
                if (SendAll || changeSet.HasChanged(nameof(Data.CreatorUserId))) {
                    request.CreatorUserId = new RequestProperty<UserId>(new UserId(Data.CreatorUserId));
                }

                // Date
                if (SendAll || changeSet.HasChanged(nameof(Data.Date))) {
                    request.Date = new RequestProperty<UserDate>(
                        RealmConvert.DateTimeOffsetToUserDate(Data.Date)
                    );
                }

                // Body
                if (SendAll || changeSet.HasChanged(nameof(Data.Body))) {
                    request.Body = new RequestProperty<string>(Data.Body);
                }

                // AttachmentFileSetId
                if (SendAll || changeSet.HasChanged(nameof(Data.AttachmentFileSetId))) {
                    // When there is no local attachment set, the request carries an explicit null
                    // value rather than leaving the property unassigned as it is when unchanged.
                    if (Data.AttachmentFileSetId.HasValue) {
                        var serverAttachmentFileSetId =
                            Repository.ResolveClientAttachmentFileSetIdOrNull(
                                new ClientAttachmentFileSetId(Data.AttachmentFileSetId.Value)
                            );
                        // Resolution failure aborts the request the same way as for the diarybook
                        // id.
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

                // SynchronizationRequestBase
                // ClientCreatedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientCreatedAt))) {
                    request.ClientCreatedAt = new RequestProperty<JstClientDateTime>(
                        RealmConvert.DateTimeOffsetToJstClientDateTime(Data.ClientCreatedAt)
                    );
                }

                // ClientDeletedAt
                if (SendAll || changeSet.HasChanged(nameof(Data.ClientDeletedAt))) {
                    // A null deletion time is sent as an explicit null value; a set one is
                    // converted like ClientCreatedAt.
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

                // Reached only when every needed id resolved; ClientUpdatedAt was assigned just
                // above without consulting SendAll or the change set.
                return true;
            }

            /// <inheritdoc/>
            protected override IInboundSyncCompletionHandler CreateCompletionHandler() {
                // Both arguments are value types, so the handler keeps the client id and update
                // time as of this call even if Data changes later.
                return new DiaryRequestCompletionHandler(
                    Data.DiaryId, Data.ClientUpdatedAt
                );
            }

            /// <summary>
            /// SyncResult を処理するインナークラス。
            /// </summary>
            protected class DiaryRequestCompletionHandler :
                SyncRequestCompletionHandlerBase<DiaryRealmObjectV1, DiaryId> {
                public DiaryRequestCompletionHandler(
                    long clientId, DateTimeOffset originalUpdatedAt
                ) : base(
                    clientId, originalUpdatedAt
                ) {}

                protected override HashSet<DiaryId> SelectRejectedIds(
                    UserDataObjectIdSet rejectedIds
                ) {
                    // Yields null when no rejected-id set was given; otherwise yields the diary
                    // subset of it.
                    return rejectedIds?.Diary;
                }

                protected override DiaryId? SelectServerId(DiaryRealmObjectV1 data) {
                    // Maps a missing ServerDiaryId to a null DiaryId instead of reading .Value.
                    return data.ServerDiaryId != null
                        ? new DiaryId(data.ServerDiaryId.Value)
                        : (DiaryId?) null;
                }
            }
        }
    }
}
